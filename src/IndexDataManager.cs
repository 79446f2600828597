/*
 * Gives indexing service and client storage one entry point: each operation is passed straight to
 * the data provider chosen by the ManagerBase base type. The provider settings, the default
 * provider name and the module name all come from the search configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using Telerik.Framework.Settings;
using Telerik.Security;
using Telerik.Search.Configuration;

namespace Telerik.Search
{
    public class IndexDataManager : ManagerBase<IndexDataProvider>
    {
        public IndexDataManager() : base() { }
        /// <summary>
        /// Selects a named provider from the configured ones instead of the default.
        /// </summary>
        public IndexDataManager(string providerName) : base(providerName) { }

        public Framework.Search.IIndexingServiceInfo CreateService(string name, string description)
        {
            return this.Provider.CreateService(name, description);
        }

        public void SaveService(Framework.Search.IIndexingServiceInfo service)
        {
            this.Provider.SaveService(service);
        }

        public void DeleteService(Guid id)
        {
            this.Provider.DeleteService(id);
        }

        public void DeleteService(Framework.Search.IIndexingServiceInfo service)
        {
            this.Provider.DeleteService(service);
        }

        public Framework.Search.IIndexingServiceInfo GetService(Guid id)
        {
            return this.Provider.GetService(id);
        }

        /// <summary>
        /// Returns whatever untyped list the provider gives; IndexingManager.Initialize reads its
        /// items as IIndexingServiceInfo.
        /// </summary>
        public IList GetServices()
        {
            return this.Provider.GetServices();
        }

        public Framework.Search.IServiceClientInfo CreateClient(Guid serviceId)
        {
            return this.Provider.CreateClient(serviceId);
        }

        public Framework.Search.IServiceClientInfo CreateClient(Framework.Search.IIndexingServiceInfo service)
        {
            return this.Provider.CreateClient(service);
        }

        public void SaveClient(Framework.Search.IServiceClientInfo client)
        {
            this.Provider.SaveClient(client);
        }

        public void DeleteClient(Guid id)
        {
            this.Provider.DeleteClient(id);
        }

        public void DeleteClient(Framework.Search.IServiceClientInfo client)
        {
            this.Provider.DeleteClient(client);
        }

        public Framework.Search.IServiceClientInfo GetClient(Guid id)
        {
            return this.Provider.GetClient(id);
        }

        public override string DefaultProvider
        {
            get
            {
                // The default provider name is read from the search configuration section on every
                // access.
                return ConfigHelper.Handler.DefaultProvider;
            }
        }

        protected override ProviderSettingsCollection ProvidersSettings
        {
            get
            {
                return ConfigHelper.Handler.Providers;
            }
        }

        public override string ModuleName
        {
            get
            {
                return "Search";
            }
        }

        /// <summary>
        /// Cached default provider, resolved on first read.
        /// </summary>
        private static IndexDataProvider defProvider;
        public static IndexDataProvider DefaultProviderInstance
        {
            get
            {
                if (defProvider == null)
                {
                    IndexDataManager dataManager = new IndexDataManager();
                    // The instance is looked up by the configured default name and kept for the
                    // life of the process. Later changes to the default provider setting are
                    // therefore not picked up by this property.
                    defProvider = dataManager.GetProviders()[dataManager.DefaultProvider];
                }
                return defProvider;
            }
        }
    }
}
