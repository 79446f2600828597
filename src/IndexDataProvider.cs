/*
 * Base type for data providers that store indexing services, service clients and named variables,
 * and that carry settings read from configuration. Initialize fills in the control template paths,
 * each defaulting to a file in a folder named after the provider. It also sets the compound-file
 * flag that Crawler.GetIndexWriter applies to every index writer. The abstract members are the
 * storage operations that IndexDataManager passes calls to. DefaultProviderInstance resolves and
 * caches the default provider the same way IndexDataManager does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using Telerik.Security;
using Telerik.Utilities;

namespace Telerik.Search
{
    public abstract class IndexDataProvider : ProviderBase
    {
        public abstract string Application { get; }

        #region Variables

        #region Templates
        /// <summary>
        /// Virtual paths of user controls; each holds the configured value or a default built in
        /// Initialize.
        /// </summary>
        string searchBoxControlDesignerTemplate;
        string indexingServicesPickerTemplate;
        string controlPanelMainTemplate;
        string controlPanelIdxProvidersTemplate;
        string controlPanelIdxProviderItemTemplate;
        string controlPanelDetailsTemplate;
        string searchResultTemplate;
        string searchBoxTemplate;

        #endregion

        /// <summary>
        /// Set from the useCompoundIndexFile attribute; it is true when the attribute is absent or
        /// cannot be parsed.
        /// </summary>
        private bool useCompoundIndexFile;
        #endregion

        public abstract string GetVariable(string name);
        public abstract string GetVariable(string name, bool global);
        public abstract void SetVariable(string name, string value);
        public abstract void SetVariable(string name, string value, bool global);
        public abstract Telerik.Framework.Search.IIndexingServiceInfo CreateService(string name, string description);
        public abstract void SaveService(Telerik.Framework.Search.IIndexingServiceInfo service);
        public abstract void DeleteService(Guid id);
        public abstract void DeleteService(Telerik.Framework.Search.IIndexingServiceInfo service);
        public abstract Telerik.Framework.Search.IIndexingServiceInfo GetService(Guid id);
        public abstract IList GetServices();

        public abstract Telerik.Framework.Search.IServiceClientInfo CreateClient(Guid serviceId);
        public abstract Telerik.Framework.Search.IServiceClientInfo CreateClient(Telerik.Framework.Search.IIndexingServiceInfo service);
        public abstract void SaveClient(Telerik.Framework.Search.IServiceClientInfo client);
        public abstract void DeleteClient(Guid id);
        public abstract void DeleteClient(Telerik.Framework.Search.IServiceClientInfo client);
        public abstract Telerik.Framework.Search.IServiceClientInfo GetClient(Guid id);

        /// <summary>
        /// Returns the default only when the key is absent; a value that is present but empty is
        /// returned as the empty string.
        /// </summary>
        protected string GetStringValue(System.Collections.Specialized.NameValueCollection config, string valueName, string defaultValue)
        {
            string val = config[valueName];
            if (val == null)
                return defaultValue;
            else
                return val;
        }

        /// <summary>
        /// Convert.ToBoolean accepts true or false in any letter case. A value such as yes throws
        /// inside the try and falls back to the default, and an absent key also keeps the default.
        /// </summary>
        protected bool GetBooleanValue(System.Collections.Specialized.NameValueCollection config, string valueName, bool defaultValue)
        {
            bool defValue = defaultValue;

            try
            {
                if (config[valueName] != null)
                    defValue = Convert.ToBoolean(config[valueName]);
            }
            catch
            {
                defValue = defaultValue;
            }
            return defValue;
        }

        public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            // The base call must come first: it sets Name, which the default template folders
            // below are built from.
            base.Initialize(name, config);
            // Site templates and admin templates get separate default folders, both ending in the
            // provider name. A provider named Main, for example, looks for SearchResult.ascx in a
            // Main/ subfolder of the control-templates folder.
            string templatesDir= "~/Sitefinity/ControlTemplates/" + this.Name + "/";
            string adminTemplates = "~/Sitefinity/Admin/ControlTemplates/" + this.Name + "/";
            this.searchBoxControlDesignerTemplate = GetStringValue(config, "searchBoxControlDesignerTemplate", adminTemplates +"SearchBoxControlDesigner.ascx");
            this.indexingServicesPickerTemplate = GetStringValue(config, "indexingServicesPickerTemplate", adminTemplates + "IndexingServicesPicker.ascx");
            this.controlPanelMainTemplate = GetStringValue(config, "controlPanelMainTemplate", adminTemplates + "ControlPanelMain.ascx");
            this.controlPanelIdxProvidersTemplate = GetStringValue(config, "controlPanelIdxProvidersTemplate", adminTemplates + "ControlPanelIdxProviders.ascx");
            this.controlPanelIdxProviderItemTemplate = GetStringValue(config, "controlPanelIdxProviderItemTemplate", adminTemplates + "ControlPanelIdxProviderItem.ascx");
            this.controlPanelDetailsTemplate = GetStringValue(config, "controlPanelDetailsTemplate", adminTemplates + "ControlPanelDetails.ascx");
            this.searchResultTemplate = GetStringValue(config, "searchResultTemplate", templatesDir + "SearchResult.ascx");
            this.searchBoxTemplate = GetStringValue(config, "searchBoxTemplate", templatesDir + "SearchBox.ascx");
            // Defaults to true, so indexes use compound files unless configuration turns them off.
            this.useCompoundIndexFile = GetBooleanValue(config, "useCompoundIndexFile", true);
        }

        #region Provider singleton

        /// <summary>
        /// This cache is separate from IndexDataManager.DefaultProviderInstance. Both look up the
        /// same configured default, and each is resolved on its own first read and then kept.
        /// </summary>
        private static IndexDataProvider defProvider;
        public static IndexDataProvider DefaultProviderInstance
        {
            get
            {
                if (defProvider == null)
                {
                    IndexDataManager dataManager = new IndexDataManager();
                    defProvider = dataManager.GetProviders()[dataManager.DefaultProvider];
                }
                return defProvider;
            }
        }
        #endregion

        #region Public methods

        public string SearchBoxControlDesignerTemplate
        {
            get
            {
                return this.searchBoxControlDesignerTemplate;
            }
        }

        public string IndexingServicesPickerTemplate
        {
            get
            {
                return this.indexingServicesPickerTemplate;
            }
        }

        public string ControlPanelMainTemplate
        {
            get
            {
                return this.controlPanelMainTemplate;
            }
        }

        public string ControlPanelIdxProvidersTemplate
        {
            get
            {
                return this.controlPanelIdxProvidersTemplate;
            }
        }

        public string ControlPanelIdxProviderItemTemplate
        {
            get
            {
                return this.controlPanelIdxProviderItemTemplate;
            }
        }

        public string ControlPanelDetailsTemplate
        {
            get
            {
                return this.controlPanelDetailsTemplate;
            }
        }

        public string SearchResultTemplate
        {
            get
            {
                return this.searchResultTemplate;
            }
        }

        public string SearchBoxTemplate
        {
            get
            {
                return this.searchBoxTemplate;
            }
        }

        public bool UseCompoundIndexFile
        {
            get
            {
                return this.useCompoundIndexFile;
            }
        }

        #endregion
    }
}
