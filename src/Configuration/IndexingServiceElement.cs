/*
 * Configuration element for one indexing service: its key name, file search pattern, description
 * and nested service clients. It is also exposed as IIndexingServiceInfo, whose ID property throws
 * NotSupportedException on both get and set.
 */
using System;
using System.Collections;
using System.Configuration;

using Telerik.Framework.Search;

namespace Telerik.Search.Configuration
{
    public class IndexingServiceElement : ConfigurationElement, IIndexingServiceInfo
    {
        public IndexingServiceElement() { }

        public IndexingServiceElement(string name)
        {
            this.Name = name;
        }

        [ConfigurationProperty("name", DefaultValue = "", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        /// <summary>
        /// Defaults to "*.aspx" when the attribute is not configured.
        /// </summary>
        [ConfigurationProperty("searchPattern", DefaultValue="*.aspx", IsRequired = false, IsKey = false)]
        public string SearchPattern
        {
            get { return (string)this["searchPattern"]; }
            set { this["searchPattern"] = value; }
        }

        [ConfigurationProperty("serviceClients")]
        public ServiceClientElementCollection ServiceClients
        {
            get { return (ServiceClientElementCollection)this["serviceClients"]; }
            set { this["serviceClients"] = value; }
        }

        IList IIndexingServiceInfo.ServiceClients
        {
            // Builds a new ArrayList on each read, so adding to or removing from the returned list
            // leaves the configuration collection unchanged.
            get { return new ArrayList(this.ServiceClients); }
        }

        [ConfigurationProperty("description", DefaultValue = "", IsRequired = false, IsKey = false)]
        public string Description
        {
            get { return (string)this["description"]; }
            set { this["description"] = value; }
        }

        Guid IIndexingServiceInfo.ID
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
    }
}
