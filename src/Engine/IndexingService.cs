/*
 * Builds an indexing service from its settings by creating one client object per configured
 * service client and subscribing to each client's Index event. It collects URLs and content from
 * all clients in list order, hands whole-service indexing to IndexingManager, and routes client
 * events to IndexingManager to delete documents by ids or URLs or to index new URLs and content in
 * append mode. DisposeService lets clients that implement the extended client interface release
 * their resources.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

using Telerik.Framework.Search;
using Telerik.Search.Resources;
using Telerik.Utilities;

namespace Telerik.Search.Engine
{
    public class IndexingService : IIndexingService
    {
        private List<IIndexingServiceClient> clients = new List<IIndexingServiceClient>();
        private string name;
        private string pattern;
        /// <summary>
        /// Set once in the constructor and never changed afterwards.
        /// </summary>
        private bool editable;

        public bool Editable
        {
            get { return this.editable; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string SearchPattern
        {
            get { return pattern; }
            set { pattern = value; }
        }
   
        /// <summary>
        /// Returns the live client list, not a copy, so changes to it affect later URL and content
        /// collection.
        /// </summary>
        public System.Collections.IList ServiceClients
        {
            get { return this.clients; }
        }

        public string[] GetUrlsToIndex()
        {
            List<string> urls = new List<string>();

            foreach (IIndexingServiceClient client in clients)
            {
                // A client that returns null has no URLs, as GetContentToIndex skips null results.
                string[] u = client.GetUrlsToIndex();
                if (u != null)
                    urls.AddRange(u);
            }

            return urls.ToArray();
        }

        /// <summary>
        /// Clients without the extended interface are skipped.
        /// </summary>
        public void DisposeService()
        {
            foreach (IIndexingServiceClient client in this.ServiceClients)
            {
                IIndexingServiceClientExtended clientExt = client as IIndexingServiceClientExtended;

                if (clientExt != null)
                {
                    clientExt.DisposeResources();
                }
            }
        }

        /// <summary>
        /// Items are appended in client order, then in each client's array order; a client
        /// returning null adds nothing.
        /// </summary>
        public LinkedList<IIndexerInfo> GetContentToIndex()
        {
            LinkedList<IIndexerInfo> list = new LinkedList<IIndexerInfo>();

            foreach (IIndexingServiceClient client in clients)
            {
                IIndexerInfo[] content = client.GetContentToIndex();

                if (content != null)
                {
                    for (int i = 0; i < content.Length; i++)
                    {
                        list.AddLast(content[i]);
                    }
                }
            }
            return list;
        }

        public void Index(bool appendToIndex)
        {
            // Passes this service object, while Client_Index passes only the service name.
            IndexingManager.StartIndexing(this, appendToIndex);
        }

        public IndexingService(IIndexingServiceInfo settings)
        {
            // Services read from configuration elements are not editable; settings from any other
            // source are.
            this.editable = !(settings is ConfigurationElement);
            this.name = settings.Name;
            this.pattern = settings.SearchPattern;
            IServiceClientInfo clientContext;
            IIndexingServiceClient client;

            foreach (IServiceClientInfo context in settings.ServiceClients)
            {
                clientContext = context;

                // An entry with no type of its own is looked up by name in
                // IndexingManager.ServiceClients, and an unknown name throws ArgumentException.
                if (clientContext.ClientType == null)
                {
                    IndexingManager.ServiceClients.TryGetValue(context.Name, out clientContext);
                    if (clientContext == null)
                        throw new ArgumentException(Messages.InvalidClientName);
                }

                // Activator.CreateInstance needs the client type to have a public parameterless
                // constructor.
                client = (IIndexingServiceClient)Activator.CreateInstance(clientContext.ClientType);
                // Settings come from the configured entry, not from the looked-up one, so an entry
                // given only by name still uses its own settings.
                client.Initialize(context.Settings);
                client.Index += new EventHandler<IndexEventArgs>(Client_Index);

                this.clients.Add(client);
            }
        }

        protected void Client_Index(object sender, IndexEventArgs e)
        {
            // DeleteIndex deletes by ids and DeleteIndexByUrls deletes by URLs; any other command
            // indexes the event's URLs and content in append mode, each only when it is non-null
            // and non-empty.
            if (e.CommandName == "DeleteIndex")
            {
                IndexingManager.DeleteDocumentsFromIndex(this.Name, e.Ids);
            }
            else if (e.CommandName == "DeleteIndexByUrls")
            {
                IndexingManager.DeleteDocumentsFromIndex(this.Name, e.Urls);
            }
            else
            {
                if (e.Urls != null && e.Urls.Length > 0)
                {
                    IndexingManager.StartIndexing(this.Name, e.Urls, true);
                }

                if (e.Content != null && e.Content.Count > 0)
                {
                    IndexingManager.StartIndexing(this.Name, e.Content, true);
                }
            }
        }

        protected void Client_DocumentsRemoved(object sender, IndexEventArgs e)
        {
        }
    }
}
