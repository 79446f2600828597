/*
 * Configuration element for one service client: its key name, description, type name, two settings
 * control paths and a key/value settings collection, also exposed as IServiceClientInfo.
 * ClientType converts between the stored type string and a Type, and the interface Settings copies
 * the configured pairs into a dictionary. The interface ID and Parent properties throw
 * NotSupportedException on get and set, so code working through the interface must not use them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

using Telerik.Framework.Search;
using Telerik.Utilities;

namespace Telerik.Search.Configuration
{
    public class ServiceClientElement : ConfigurationElement, IServiceClientInfo
    {
        public ServiceClientElement() { }

        public ServiceClientElement(string name)
        {
            this.Name = name;
        }

        [ConfigurationProperty("name", DefaultValue = "", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("description", DefaultValue = "", IsRequired = false, IsKey = false)]
        public string Description
        {
            get { return (string)this["description"]; }
            set { this["description"] = value; }
        }

        /// <summary>
        /// Optional; an empty value means no type, which ClientType reports as null.
        /// </summary>
        [ConfigurationProperty("type", DefaultValue = "", IsRequired = false, IsKey = false)]
        public string Type
        {
            get { return (string)this["type"]; }
            set { this["type"] = value; }
        }

        [ConfigurationProperty("settingsControl", DefaultValue = "", IsRequired = false, IsKey = false)]
        public string SettingsControl
        {
            get { return (string)this["settingsControl"]; }
            set { this["settingsControl"] = value; }
        }

        [ConfigurationProperty("viewSettingsControl", DefaultValue = "", IsRequired = false, IsKey = false)]
        public string ViewSettingsControl
        {
            get { return (string)this["viewSettingsControl"]; }
            set { this["viewSettingsControl"] = value; }
        }

        Guid IServiceClientInfo.ID
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        [ConfigurationProperty("settings")]
        public KeyValueConfigurationCollection Settings
        {
            get { return (KeyValueConfigurationCollection)this["settings"]; }
        }

        /// <summary>
        /// Reads and writes the Type string, so setting it changes what Type returns and the
        /// reverse.
        /// </summary>
        public Type ClientType
        {
            get 
            {
                // An empty type string returns null instead of attempting resolution.
                if (string.IsNullOrEmpty(this.Type))
                {
                    return null;
                }
                // Resolution goes through TypeResolutionService with the second argument set to
                // true.
                return TypeResolutionService.ResolveType(this.Type, true);
            }
            set 
            {
                if (value == null)
                {
                    // Null clears the string, and the getter then reads back null.
                    this.Type = string.Empty;
                }
                else
                {
                    // Stores the type's full name, a comma and space, then the assembly's full
                    // name, the form of an assembly-qualified type name.
                    this.Type = value.FullName + ", " + value.Assembly.FullName;
                }
            }
        }

        IDictionary<string, string> IServiceClientInfo.Settings
        {
            get 
            {
                // Stays null when there are no settings, so callers receive null rather than an
                // empty dictionary.
                IDictionary<string, string> settings = null;
                if (this.Settings != null && this.Settings.Count > 0)
                {
                    // Sized to the entry count up front.
                    settings = new Dictionary<string, string>(this.Settings.Count);
                    foreach (KeyValueConfigurationElement element in this.Settings)
                    {
                        settings.Add(element.Key, element.Value);
                    }
                }

                return settings;
            }
        }

        IIndexingServiceInfo IServiceClientInfo.Parent
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
    }
}
