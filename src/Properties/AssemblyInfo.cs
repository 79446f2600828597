using System.Reflection;
using System.Web.UI;

[assembly: AssemblyTitle("Telerik.Search")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: WebResource("Telerik.Search.Resources.Search.js", "text/javascript")]
