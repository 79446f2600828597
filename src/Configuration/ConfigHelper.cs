/*
 * Reads the "telerik/search" configuration section once, when the class is first used, and hands
 * it out through a static property.
 */
using System.Configuration;

namespace Telerik.Search.Configuration
{
    public sealed class ConfigHelper
    {
        private static SectionHandler handler = (SectionHandler)ConfigurationManager.GetSection("telerik/search");

        public static SectionHandler Handler
        {
            get
            {
                return handler;
            }
        }
    
        private ConfigHelper()
        {
        }
    }
}
