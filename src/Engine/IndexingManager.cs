/*
 * Keeps two process-wide registries, one of indexing service clients and one of indexing services,
 * and offers the entry points that run, extend and trim an index. Initialize rebuilds both
 * registries from the search configuration, from loaded modules and from the services stored by
 * the data provider. StartIndexing and DeleteDocumentsFromIndex wrap each index change in
 * SyncManager's file lock for the provider and release it in a finally block, so a failure does
 * not leave the lock behind. The indexing itself is delegated to Crawler.Index.
 */
using System;
using Telerik.Framework;
using Telerik.Lucene.Net.Analysis.Standard;
using Telerik.Lucene.Net.Index;
using Telerik.Search.Common;
using Telerik.Search.Configuration;
using Telerik.Utilities;

namespace Telerik.Search.Engine
{
    public sealed class IndexingManager : IService
    {
        #region Members

        /// <summary>
        /// Client descriptions keyed by client name as written; filled only by Initialize.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, Telerik.Framework.Search.IServiceClientInfo> clients = new System.Collections.Generic.Dictionary<string, Telerik.Framework.Search.IServiceClientInfo>();
        /// <summary>
        /// Indexing services keyed by lower-cased name; Initialize disposes and replaces them.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, IIndexingService> services = new System.Collections.Generic.Dictionary<string, IIndexingService>();

        /// <summary>
        /// Gets a dictionary of all preconfigured service clients.
        /// </summary>
        /// <value>The service clients.</value>
        public static System.Collections.Generic.IDictionary<string, Telerik.Framework.Search.IServiceClientInfo> ServiceClients
        {
            // The live dictionary is returned, so callers see, and can change, the same instance
            // that Initialize fills.
            get { return clients; }
        }

        /// <summary>
        /// Gets the project defined indexing services.
        /// </summary>
        public static System.Collections.Generic.IDictionary<string, IIndexingService> IndexingServices
        {
            get { return services; }
        }

        #endregion

        #region IService Members

        /// <summary>
        /// Initializes the module.
        /// </summary>
        public void Initialize()
        {
            IndexDataManager dataManager = new IndexDataManager();

            // Clients are rebuilt from scratch on each call. Dictionary.Add throws if the
            // configuration and modules give the same client name twice within one run.
            clients.Clear();

            foreach (ServiceClientElement client in ConfigHelper.Handler.IndexClients)
            {
                clients.Add(client.Name, new Telerik.Framework.Search.IndexingServiceClientInfo(client.Name, client.Type, client.SettingsControl, client.ViewSettingsControl, client.Description));
            }

            // Modules implementing IIndexingSupportModule add their own clients after the
            // configured ones.
            foreach (IModule module in ModuleManager.WebModules.Values)
            {
                if (module is Telerik.Framework.Search.IIndexingSupportModule)
                {
                    foreach (Telerik.Framework.Search.IServiceClientInfo client in ((Telerik.Framework.Search.IIndexingSupportModule)module).GetSeviceClients())
                    {
                        clients.Add(client.Name, client);
                    }
                }
            }

            // Existing services are disposed before the dictionary is cleared, so each one can
            // release what it holds before being replaced.
            this.DisposeServices(services);
            services.Clear();

            foreach (IndexingServiceElement service in ConfigHelper.Handler.IndexServices)
            {
                // Configured services are added first under their lower-cased names, so on a name
                // clash they win over the stored services added below.
                services.Add(service.Name.ToLower(), new IndexingService(service));
            }

            foreach (Telerik.Framework.Search.IIndexingServiceInfo info in dataManager.GetServices())
            {
                string name = info.Name.ToLower();
                // Names are compared lower-cased, so a stored service named Docs clashes with a
                // configured docs. The stored one is then logged and skipped, not added.
                if (services.ContainsKey(name))
                {
                    Log.Info(this, string.Format("Failed to load the indexing service with key: {0} and ID: {1}, because an indexing service with the same name already exists", name, info.ID));
                }
                else
                {
                    services.Add(name, new IndexingService(info));
                }
            }
        }

        private void DisposeServices(System.Collections.Generic.Dictionary<string, IIndexingService> dictionary)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, IIndexingService> pair in dictionary)
            {
                pair.Value.DisposeService();
            }
        }

        #endregion

        #region Section Actions

        /// <summary>
        /// Starts the indexing.
        /// </summary>
        /// <param name="provider">indexing service name.</param>
        /// <param name="urls">The URLS.</param>
        public static void StartIndexing(string provider, string[] urls, bool appendToIndex)
        {
            if (string.IsNullOrEmpty(provider))
                throw new ArgumentNullException("provider");
            if (urls == null)
                throw new ArgumentNullException("urls");

            // The lock is released in finally even if Crawler.Index throws. SyncManager locks
            // through a syncFile.sync file in the parent folder of the index directory, so other
            // runs using the same folder wait too.
            try
            {
                SyncManager.ObtainLock(provider);
                Crawler.Index(provider, urls, appendToIndex);
            }
            finally
            {
                SyncManager.Release(provider);
            }
        }

        /// <summary>
        /// Starts the indexing.
        /// </summary>
        /// <param name="provider">indexing service name.</param>
        /// <param name="content">The contents.</param>
        public static void StartIndexing(string provider, System.Collections.Generic.LinkedList<Telerik.Framework.Search.IIndexerInfo> content, bool appendToIndex)
        {
            if (string.IsNullOrEmpty(provider))
                throw new ArgumentNullException("provider");
            if (content == null)
                throw new ArgumentNullException("content");

            try
            {
                SyncManager.ObtainLock(provider);
                Crawler.Index(provider, content, appendToIndex);
            }
            finally
            {
                SyncManager.Release(provider);
            }
        }

        /// <summary>
        /// Starts the indexing.
        /// </summary>
        /// <param name="service">The indexing service.</param>
        public static void StartIndexing(IIndexingService service, bool appendToIndex)
        {
            // There are no argument checks here. The lock and the index both use service.Name, and
            // a null URL array or content list from the service only makes Crawler.Index skip that
            // part.
            try
            {
                SyncManager.ObtainLock(service.Name);
                Crawler.Index(service.Name, service.GetUrlsToIndex(), service.GetContentToIndex(), appendToIndex);
            }
            finally
            {
                SyncManager.Release(service.Name);
            }
        }

        /// <summary>
        /// Adds custom fields which need to be indexed.
        /// </summary>
        /// <param name="provider">The service name.</param>
        /// <param name="fieldDetails">List of field details.</param>
        public static void AddIndexingFields(string provider, System.Collections.Generic.List<IndexFieldDetails> fieldDetails)
        {
            // Appends the given details to the fields already saved for the provider and saves
            // them; this takes no SyncManager lock.
            IndexFieldsProvider fieldProvider = new IndexFieldsProvider(provider);
            fieldProvider.FieldsDetails.AddRange(fieldDetails);
            fieldProvider.Save();
        }

        /// <summary>
        /// Deletes the indexed documents.
        /// </summary>
        /// <param name="relativeUrls">The relative urls.</param>
        public static void DeleteDocumentsFromIndex(string provider, params string[] relativeUrls)
        {
            try
            {
                SyncManager.ObtainLock(provider);
                // The indexer opens the existing index in append mode, so only the listed
                // documents are removed. It is closed in the inner finally before the lock is
                // released in the outer one.
                string physPath = System.Web.HttpContext.Current.Server.MapPath(PathUtil.GetIndexVirtualPath(provider));
                BaseIndexer indexer = new BaseIndexer(physPath, provider, true);

                try
                {
                    indexer.RemoveFromIndex(relativeUrls);
                }
                finally
                {
                    indexer.Close();
                }
            }
            finally
            {
                SyncManager.Release(provider);
            }
        }

        /// <summary>
        /// Deletes the indexed documents.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="documentIds">The document ids.</param>
        public static void DeleteDocumentsFromIndex(string provider, params Guid[] documentIds)
        {
            try
            {
                SyncManager.ObtainLock(provider);

                // Unlike the URL overload, this one creates an empty index first if the provider's
                // directory is missing, so the indexer has an index to open.
                SearchManager.EnsureDirectoriesExist(provider);

                var physPath = System.Web.HttpContext.Current.Server.MapPath(PathUtil.GetIndexVirtualPath(provider));
                var indexer = new BaseIndexer(physPath, provider, true);
                try
                {
                    indexer.RemoveFromIndex(documentIds);
                }
                finally
                {
                    indexer.Close();
                }
            }
            finally
            {
                SyncManager.Release(provider);
            }
        }
        #endregion
    }
}
