/*
 * Configuration element for one search input validation rule: a required match pattern that serves
 * as its key, an optional replacement string, a required enabled value and an optional alert text.
 */
using System.Configuration;

namespace Telerik.Search.Configuration
{
    public class SearchValidationElement : ConfigurationElement
    {
        [ConfigurationProperty("matchPattern", DefaultValue = "",IsRequired=true, IsKey = true)]
        public string MatchPattern
        {
            get { return (string)this["matchPattern"]; }
            set { this["matchPattern"] = value; }
        }

        [ConfigurationProperty("replacementString", DefaultValue = "", IsRequired = false, IsKey = false)]
        public string ReplacementString
        {
            get { return (string)this["replacementString"]; }
            set { this["replacementString"] = value; }
        }

        /// <summary>
        /// Enabled is kept as a string, not a bool, so each reader has to interpret the text
        /// itself.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = "", IsRequired = true, IsKey = false)]
        public string Enabled
        {
            get { return (string)this["enabled"]; }
            set { this["enabled"] = value; }
        }

        [ConfigurationProperty("matchAlert", DefaultValue = "", IsRequired = false, IsKey = false)]
        public string MatchAlert
        {
            get { return (string)this["matchAlert"]; }
            set { this["matchAlert"] = value; }
        }
    }
}
