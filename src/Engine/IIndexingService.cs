using System.Collections.Generic;

using Telerik.Framework.Search;

namespace Telerik.Search.Engine
{
    /// <summary>
    /// An index and the clients that fill it; indexing runs under the index's name.
    /// </summary>
    public interface IIndexingService
    {
        string Name { get; }

        string[] GetUrlsToIndex();

        LinkedList<IIndexerInfo> GetContentToIndex();

        void Index(bool appendToIndex);

        void DisposeService();
    }
}
