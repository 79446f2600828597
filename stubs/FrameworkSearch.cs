// Stand-in for the host's search contracts (Telerik.Framework.Search): what an indexing service and
// its clients look like to the host and to the modules that offer content for indexing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Telerik.Utilities;

namespace Telerik.Framework.Search
{
    public enum RetrievalMethod
    {
        ByUrl
    }

    public interface IIndexingServiceInfo
    {
        Guid ID { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string SearchPattern { get; set; }
        /// <summary>The service's IServiceClientInfo items.</summary>
        IList ServiceClients { get; }
    }

    public interface IServiceClientInfo
    {
        Guid ID { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        Type ClientType { get; set; }
        string SettingsControl { get; set; }
        string ViewSettingsControl { get; set; }
        IDictionary<string, string> Settings { get; }
        IIndexingServiceInfo Parent { get; set; }
    }

    /// <summary>A client registered with the host by name and type name.</summary>
    public class IndexingServiceClientInfo : IServiceClientInfo
    {
        private string type;
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        public IndexingServiceClientInfo(string name, string type, string settingsControl, string viewSettingsControl, string description)
        {
            this.Name = name;
            this.type = type;
            this.SettingsControl = settingsControl;
            this.ViewSettingsControl = viewSettingsControl;
            this.Description = description;
        }

        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SettingsControl { get; set; }
        public string ViewSettingsControl { get; set; }
        public IIndexingServiceInfo Parent { get; set; }

        public IDictionary<string, string> Settings
        {
            get { return this.settings; }
        }

        public Type ClientType
        {
            get { return string.IsNullOrEmpty(this.type) ? null : TypeResolutionService.ResolveType(this.type, true); }
            set { this.type = value == null ? null : value.AssemblyQualifiedName; }
        }
    }

    public interface IIndexingSupportModule
    {
        IServiceClientInfo[] GetSeviceClients();
    }

    /// <summary>One content item handed to the indexer instead of a URL.</summary>
    public interface IIndexerInfo
    {
        string Path { get; }
        string MimeType { get; }
        Encoding Encoding { get; }
        Guid ItemID { get; }
        byte[] GetData();
        /// <summary>The path kept in the index, e.g. "{en}~/page.aspx".</summary>
        string ResolveIndexPath();
    }

    public class IndexEventArgs : EventArgs
    {
        public string CommandName { get; set; }
        public string[] Urls { get; set; }
        public Guid[] Ids { get; set; }
        public LinkedList<IIndexerInfo> Content { get; set; }
    }

    public interface IIndexingServiceClient
    {
        event EventHandler<IndexEventArgs> Index;
        void Initialize(IDictionary<string, string> settings);
        string[] GetUrlsToIndex();
        IIndexerInfo[] GetContentToIndex();
    }

    public interface IIndexingServiceClientExtended : IIndexingServiceClient
    {
        void DisposeResources();
    }

    public interface ISettingsControl
    {
        void InitSettings(IDictionary<string, string> settings);
        IDictionary<string, string> GetSettings();
    }

    public interface ISearchViewControl
    {
        void InitializeSettings(IDictionary<string, string> settings);
    }
}
