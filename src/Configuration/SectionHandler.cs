/*
 * Maps the search configuration section: the default provider name, collections of indexing
 * services, indexers, index clients and providers, the crawler credentials and the search input
 * validation rules. Each property reads or writes the base class's property bag under its
 * attribute name, and ConfigHelper casts the loaded section to this type.
 */
using System.Configuration;

using Telerik.Framework;

namespace Telerik.Search.Configuration
{
    public class SectionHandler : ConfigurationSection
    {
        /// <summary>
        /// StringValidator with no arguments keeps its defaults: no minimum length beyond zero and
        /// no forbidden characters.
        /// </summary>
        [StringValidator()]
        [ConfigurationProperty("defaultProvider")]
        public string DefaultProvider
        {
            get { return (string)this["defaultProvider"]; }
            set { this["defaultProvider"] = value; }
        }

        [ConfigurationProperty("indexServices")]
        public IndexingServiceElementCollection IndexServices
        {
            get { return (IndexingServiceElementCollection)this["indexServices"]; }
        }

        [ConfigurationProperty("indexers")]
        public IndexingTypeElementCollection Indexers
        {
            get { return (IndexingTypeElementCollection)this["indexers"]; }
        }

        /// <summary>
        /// Uses the same element type as the clients nested inside each indexing service.
        /// </summary>
        [ConfigurationProperty("indexClients")]
        public ServiceClientElementCollection IndexClients
        {
            get { return (ServiceClientElementCollection)this["indexClients"]; }
            set { this["indexClients"] = value; }
        }

        /// <summary>
        /// Uses the framework's ProviderSettingsCollection, so entries follow the standard provider
        /// add, remove and clear form.
        /// </summary>
        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers
        {
            get { return (ProviderSettingsCollection)this["providers"]; }
        }

        [ConfigurationProperty("crawlerCredentials")]
        public CrawlerCredentialsSettings CrawlerCredentials
        {
            get { return (CrawlerCredentialsSettings)this["crawlerCredentials"]; }
        }

        [ConfigurationProperty("searchInputValidation")]
        public SearchValidationElementCollection SearchInputValidation
        {
            get { return (SearchValidationElementCollection)this["searchInputValidation"]; }
        }
    }
}
