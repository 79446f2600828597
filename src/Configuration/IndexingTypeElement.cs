/*
 * Configuration element mapping a file extension or MIME type, which is its key, to a type name;
 * both attributes are required and read-only.
 */
using System;
using System.Configuration;

namespace Telerik.Search.Configuration
{
    public class IndexingTypeElement : ConfigurationElement
    {
        [ConfigurationProperty("extensionOrMimeType", DefaultValue = "", IsRequired = true, IsKey = true)]
        public string ExtensionOrMimeType
        {
            get { return (string)this["extensionOrMimeType"]; }
        }

        [ConfigurationProperty("type", DefaultValue = "", IsRequired = true, IsKey = false)]
        public string Type
        {
            get { return (string)this["type"]; }
        }
    }
}
