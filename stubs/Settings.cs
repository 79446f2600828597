// Stand-in for the host's provider model (Telerik.Framework.Settings.ManagerBase): a manager reads
// its providers from a ProviderSettingsCollection and hands out the named or the default one.
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Provider;
using System.Web.Configuration;

namespace Telerik.Framework.Settings
{
    public abstract class ManagerBase<T> where T : ProviderBase
    {
        private static Dictionary<string, T> providers;
        private static readonly object sync = new object();
        private readonly string providerName;

        protected ManagerBase() : this(null) { }

        protected ManagerBase(string providerName)
        {
            this.providerName = providerName;
        }

        public abstract string DefaultProvider { get; }

        protected abstract ProviderSettingsCollection ProvidersSettings { get; }

        public abstract string ModuleName { get; }

        /// <summary>The given provider, or the default one when no name was given.</summary>
        public T Provider
        {
            get { return this.GetProviders()[string.IsNullOrEmpty(this.providerName) ? this.DefaultProvider : this.providerName]; }
        }

        /// <summary>Every configured provider by name, created once per process.</summary>
        public IDictionary<string, T> GetProviders()
        {
            lock (sync)
            {
                if (providers == null)
                {
                    var created = new Dictionary<string, T>();
                    foreach (ProviderSettings settings in this.ProvidersSettings)
                        created.Add(settings.Name, (T)ProvidersHelper.InstantiateProvider(settings, typeof(T)));
                    providers = created;
                }
                return providers;
            }
        }
    }
}
