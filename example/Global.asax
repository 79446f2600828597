<%@ Application Language="C#" %>
<script runat="server">
    // What the host does at start: loads its modules and starts its services.
    void Application_Start(object sender, EventArgs e)
    {
        foreach (string typeName in new[] { "Telerik.Search.SearchModule, Telerik.Search", "Telerik.Search.Test.TestModule, Telerik.Search" })
        {
            var module = (Telerik.Framework.IModule)Activator.CreateInstance(Type.GetType(typeName, true));
            Telerik.Framework.ModuleManager.WebModules[module.Name] = module;
        }

        var indexingManager = new Telerik.Search.Engine.IndexingManager();
        indexingManager.Initialize();
        Telerik.Framework.ServiceHost.RegisterService(indexingManager);
    }
</script>
