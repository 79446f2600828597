/*
 * Holds one indexing service's stored values and its list of clients, with no logic of its own;
 * XmlIndexDataProvider fills it when reading and copies its values back when saving.
 */
using System;
using System.Collections;

using Telerik.Framework.Search;

namespace Telerik.Search
{
    /// <summary>
    /// A stored indexing service, as XmlIndexDataProvider hands it out; changes are kept only when
    /// it is saved.
    /// </summary>
    public class IndexingServiceInfo : IIndexingServiceInfo
    {
        private Guid id;
        private string name;
        private string description;
        private string searchPattern;
        /// <summary>
        /// Created once and never replaced; the list is untyped, and the provider fills it with
        /// ServiceClientInfo objects whose Parent is this service.
        /// </summary>
        private ArrayList serviceClients = new ArrayList();

        public Guid ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        public string SearchPattern
        {
            get { return this.searchPattern; }
            set { this.searchPattern = value; }
        }

        public IList ServiceClients
        {
            get { return this.serviceClients; }
        }
    }
}
