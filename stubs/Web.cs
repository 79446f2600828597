// Stand-ins for the host's web layer: Telerik.Web (modules, toolbox, URL services, the control
// panel base), Telerik.Cms.Web.UI (template containers and helpers, property editors, empty
// controls) and the designer attributes of Telerik.Framework.Web(.Design).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Framework;

namespace Telerik.Web
{
    public interface IToolboxItem
    {
        Type ControlType { get; }
        string DisplayName { get; }
        string Description { get; }
    }

    public abstract class WebModule : IModule
    {
        public abstract string Name { get; }
        public abstract string Title { get; }
        public abstract string Description { get; }
        public abstract IList<IToolboxItem> Controls { get; }

        /// <summary>A module without a control panel returns null.</summary>
        public virtual Control CreateControlPanel(TemplateControl parent)
        {
            return null;
        }
    }

    public abstract class ControlPanelBase : CompositeControl
    {
        public virtual string Title { get; set; }

        /// <summary>
        /// A panel's screens come and go within one page. .NET 4 stops saving the control state of
        /// a control that leaves the tree and Mono does not, so it is done here: otherwise a screen
        /// built again later would get the state of the one removed.
        /// </summary>
        protected override void RemovedControl(Control control)
        {
            base.RemovedControl(control);
            if (this.Page != null)
                StopControlState(this.Page, control);
        }

        private static void StopControlState(Page page, Control control)
        {
            if (page.RequiresControlState(control))
                page.UnregisterRequiresControlState(control);
            if (control.HasControls())
            {
                foreach (Control child in control.Controls)
                    StopControlState(page, child);
            }
        }
    }

    public interface IUrlService
    {
        string ResolveLanguageUrl(string url);
        string ResolveLanguageUrl(string url, CultureInfo culture);
    }

    /// <summary>The host's URL services by name; the example site registers none.</summary>
    public static class UrlServices
    {
        private static readonly Dictionary<string, IUrlService> services = new Dictionary<string, IUrlService>();

        public static IDictionary<string, IUrlService> Services
        {
            get { return services; }
        }

        public static IUrlService GetService(string name)
        {
            IUrlService service;
            services.TryGetValue(name, out service);
            return service;
        }

        public static IUrlService GetLanguageService()
        {
            return GetService("LanguageService");
        }
    }

    public static class UrlPath
    {
        /// <summary>"~/x" becomes the site-absolute "/app/x"; other URLs stay as they are.</summary>
        public static string ResolveUrl(string url)
        {
            return url.StartsWith("~") ? VirtualPathUtility.ToAbsolute(url) : url;
        }
    }
}

namespace Telerik.Cms.Web.UI
{
    public enum MessageMode
    {
        Error
    }

    public interface IEmptyControl
    {
        bool IsEmpty { get; }
        string SetEmptyControlDefaultMessage();
    }

    /// <summary>
    /// Naming container for a control's template; finds the template's controls by ID below it,
    /// through the user control that holds a template loaded from .ascx.
    /// </summary>
    public class GenericContainer<T> : Control, INamingContainer where T : Control
    {
        public GenericContainer(T owner)
        {
            this.Owner = owner;
        }

        public T Owner { get; private set; }

        public TControl FindRequiredControl<TControl>(string id) where TControl : class
        {
            return (TControl)(object)this.FindControl(typeof(TControl), id, true);
        }

        public TControl FindOptionalControl<TControl>(string id) where TControl : class
        {
            return (TControl)(object)this.FindControl(typeof(TControl), id, false);
        }

        public Control FindControl(Type type, string id, bool required)
        {
            Control found = Find(this, type, id);
            if (found == null && required)
                throw new InvalidOperationException(string.Format("The template has no {0} with the ID \"{1}\".", type.Name, id));
            return found;
        }

        private static Control Find(Control parent, Type type, string id)
        {
            foreach (Control child in parent.Controls)
            {
                if (child.ID == id && type.IsInstanceOfType(child))
                    return child;
                // Another control's naming container is its own business (a composite control
                // would build its children too early); a user control only holds a template.
                if (child is INamingContainer && !(child is UserControl))
                    continue;
                Control found = Find(child, type, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public void ShowMessage(string message, MessageMode mode)
        {
            Label label = new Label();
            label.CssClass = "message " + mode.ToString().ToLowerInvariant();
            label.Text = HttpUtility.HtmlEncode(message);
            this.Controls.AddAt(0, label);
        }
    }

    public static class ControlUtils
    {
        /// <summary>The .ascx at path when it exists, else a new T.</summary>
        public static ITemplate GetTemplate<T>(string path) where T : ITemplate, new()
        {
            HttpContext context = HttpContext.Current;
            Page page = context == null ? null : context.Handler as Page;
            if (page != null && !string.IsNullOrEmpty(path) && File.Exists(context.Server.MapPath(path)))
                return new UserControlTemplate(page, path);
            return new T();
        }

        /// <summary>Puts the user control at path into the container, its controls built.</summary>
        private class UserControlTemplate : ITemplate
        {
            private readonly Page page;
            private readonly string path;

            public UserControlTemplate(Page page, string path)
            {
                this.page = page;
                this.path = path;
            }

            public void InstantiateIn(Control container)
            {
                container.Controls.Add(this.page.LoadControl(this.path));
            }
        }
    }

    /// <summary>A property editor: edits Value for the control given as TypeContainer.</summary>
    public abstract class WebUITypeEditor<T> : CompositeControl
    {
        public abstract T Value { get; set; }

        public object TypeContainer { get; set; }
    }
}

namespace Telerik.Framework.Web
{
    /// <summary>Names the editor type the host shows for a property.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WebEditorAttribute : Attribute
    {
        public WebEditorAttribute(string editorTypeName)
        {
            this.EditorTypeName = editorTypeName;
        }

        public string EditorTypeName { get; private set; }
    }
}

namespace Telerik.Framework.Web.Design
{
    /// <summary>Names the designer type the host shows for a control.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ControlDesignerAttribute : Attribute
    {
        public ControlDesignerAttribute(string designerTypeName)
        {
            this.DesignerTypeName = designerTypeName;
        }

        public string DesignerTypeName { get; private set; }
    }
}
