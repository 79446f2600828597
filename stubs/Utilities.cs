// Stand-ins for the maker's utility libraries: Telerik.Utilities (log, type resolution),
// Telerik.Security (the host's sign-in service, here the forms credentials in web.config) and
// Telerik.Personalization (stored per-user and global values; this stand-in stores none).
using System;
using System.Web.Compilation;
using System.Web.Security;

namespace Telerik.Utilities
{
    /// <summary>Writes to standard error, which the site's start script keeps in its log.</summary>
    public static class Log
    {
        public static void Exception(Exception ex)
        {
            Console.Error.WriteLine("{0:u} ERROR {1}", DateTime.Now, ex);
        }

        public static void Info(object source, string message)
        {
            Console.Error.WriteLine("{0:u} INFO {1}: {2}", DateTime.Now, source, message);
        }
    }

    public static class TypeResolutionService
    {
        public static Type ResolveType(string typeName)
        {
            return ResolveType(typeName, true);
        }

        /// <summary>Loaded assemblies first, then the site's own (App_Code and bin).</summary>
        public static Type ResolveType(string typeName, bool throwOnError)
        {
            Type type = Type.GetType(typeName, false);
            if (type == null)
                type = BuildManager.GetType(typeName, throwOnError);
            return type;
        }
    }
}

namespace Telerik.Security
{
    public class UserManager
    {
        private static readonly UserManager defaultInstance = new UserManager();

        public static UserManager Default
        {
            get { return defaultInstance; }
        }

        /// <summary>Checks the user against the forms credentials in web.config.</summary>
        public bool ValidateUser(string userName, string password)
        {
#pragma warning disable 618
            return FormsAuthentication.Authenticate(userName, password);
#pragma warning restore 618
        }
    }
}

namespace Telerik.Personalization
{
    public class PersonalizationManager
    {
        private static readonly PersonalizationManager defaultInstance = new PersonalizationManager();

        public static PersonalizationManager DefaultInstance
        {
            get { return defaultInstance; }
        }

        /// <summary>Nothing is stored here, so the default is always the answer.</summary>
        public T GetGlobalValue<T>(string key, T defaultValue)
        {
            return defaultValue;
        }
    }
}
