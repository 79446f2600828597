/*
 * Builds the virtual and physical paths of a provider's index folder from resource format strings,
 * and exposes the application's virtual root.
 */
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;

using Telerik.Search.Resources;

namespace Telerik.Search.Common
{
    public static class PathUtil
    {
        public static string WebSiteRoot
        {
            get
            {
                return HostingEnvironment.ApplicationVirtualPath;
            }
        }

        public static string GetIndexVirtualPath(string provider)
        {
            // A null or empty provider skips the format and returns the default index path.
            if (!string.IsNullOrEmpty(provider))
            {
                //We only allow letters, numbers and '-'  in our provider name.
                //Any other characters are replaced with '-'.
                provider = Regex.Replace(provider, @"[^\w\d-]+", "-");
                return string.Format(Messages.Index_Path_Format, provider);
            }
            else
            {
                return Messages.Index_Path_Format_Default;
            }
        }

        public static string GetIndexPhysicalPath(string provider)
        {
            string indexVirtualPath = GetIndexVirtualPath(provider);
            // Needs a current HTTP request, because MapPath is reached through
            // HttpContext.Current.
            return System.Web.HttpContext.Current.Server.MapPath(indexVirtualPath);
        }
    }
}
