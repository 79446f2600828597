/*
 * Configuration element holding a crawler's user name, password and authentication mode; all three
 * are read-only here.
 */
using System.Configuration;
using System.Web.Security;

namespace Telerik.Search.Configuration
{
    public class CrawlerCredentialsSettings : ConfigurationElement
    {
        [ConfigurationProperty("userName")]
        public string UserName
        {
            get
            {
                return (string)this["userName"];
            }
        }

        [ConfigurationProperty("password")]
        public string Password
        {
            get
            {
                return (string)this["password"];
            }
        }

        /// <summary>
        /// When the attribute is absent, the mode reads as "Forms".
        /// </summary>
        [ConfigurationProperty("authenticationMode", DefaultValue = "Forms")]
        public string AuthenticationMode
        {
            get
            {
                return (string)this["authenticationMode"];
            }
        }
    }
}
