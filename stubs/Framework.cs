// Stand-in for the host's core (Telerik.Framework): its service and module registries. The host
// itself (a web content management system) is not rebuilt; the example site's Global.asax fills
// these registries as the host would.
using System;
using System.Collections.Generic;

namespace Telerik.Framework
{
    public interface IService
    {
        void Initialize();
    }

    public interface IModule
    {
        string Name { get; }
        string Title { get; }
        string Description { get; }
    }

    public static class ModuleManager
    {
        private static readonly Dictionary<string, IModule> webModules = new Dictionary<string, IModule>();

        /// <summary>The loaded web modules by name.</summary>
        public static IDictionary<string, IModule> WebModules
        {
            get { return webModules; }
        }
    }

    public static class ServiceHost
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void RegisterService(object service)
        {
            lock (services)
                services[service.GetType()] = service;
        }

        /// <summary>The registered service of type T, or null.</summary>
        public static T GetService<T>() where T : class
        {
            object service;
            lock (services)
                services.TryGetValue(typeof(T), out service);
            return service as T;
        }
    }
}
