/*
 * Renders an index's settings as view content. The host passes a settings dictionary through
 * InitializeSettings. CreateChildControls then builds a container from a template and copies the
 * "indexDocs" setting into the container's "indexDocs" text control. The template is loaded once
 * from TemplatePath and cached, and the container finds its text control lazily by ID.
 * InitializeSettings has to run before child controls are created, because CreateChildControls
 * reads the stored dictionary.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Security;
using Telerik.Web;
using Telerik.Cms.Web.UI;
using Telerik.Framework;
using Telerik.Framework.Web;
using Telerik.Personalization;
using Telerik.Framework.Search;

namespace Telerik.Search.Test
{
    public class SearchViewControl : CompositeControl, ISearchViewControl
    {
        #region Public Subclass(es)

        /// <summary>
        /// Type argument given to ControlUtils.GetTemplate for ItemTemplate; its InstantiateIn adds
        /// nothing to the container.
        /// </summary>
        protected class DefaultTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
            }
        }

        protected class ControlContainer : GenericContainer<SearchViewControl>
        {
            #region Private fields
            private ITextControl docsIncluded;
            #endregion

            #region Constructor
            public ControlContainer(SearchViewControl owner) : base(owner)
            { }
            #endregion

            #region Control accessors

            public ITextControl DocsIncluded
            {
                get
                {
                    // Looked up once and cached. The as-cast yields null if the control with ID
                    // "indexDocs" does not implement ITextControl.
                    if (this.docsIncluded == null)
                        this.docsIncluded = this.FindRequiredControl<Control>("indexDocs") as ITextControl;

                    return this.docsIncluded;
                }
            }
            #endregion
        }
        #endregion

        #region Private Fields
        
        private ControlContainer container;
        private ITemplate itemTemplate;
        private IDictionary<string, string> settings;
        #endregion

        #region Public Properties
        public string TemplatePath
        {
            get
            {
                object templatePath = this.ViewState["TemplatePath"];
                // With no ViewState value, the built-in user control path is used.
                if (templatePath == null)
                    return "~/Sitefinity/Admin/ControlTemplates/Pages/DocsSearchViewControl.ascx";

                return (string)templatePath;
            }
            set
            {
                this.ViewState["TemplatePath"] = value;
            }
        }

        public ITemplate ItemTemplate
        {
            get
            {
                if (this.itemTemplate == null)
                {
                    this.itemTemplate = ControlUtils.GetTemplate<DefaultTemplate>(this.TemplatePath);
                }

                return this.itemTemplate;
            }
        }
        #endregion

        #region Control Methods

        protected override void CreateChildControls()
        {
            this.container = new ControlContainer(this);
            this.ItemTemplate.InstantiateIn(this.container);

            // settings must already be set and must hold the key "indexDocs". A null dictionary or
            // a missing key makes this lookup throw before the container is added.
            this.container.DocsIncluded.Text = this.GetValue("indexDocs", this.settings["indexDocs"]);
            this.Controls.Add(this.container);
        }

        /// <summary>
        /// Only the "indexDocs" key passes its value through, and any other key yields an empty
        /// string. The value must not be null, or ToString throws.
        /// </summary>
        private string GetValue(string key, string value)
        {
            switch (key)
            {
                case "indexDocs":
                    return value.ToString();
                default:
                    return "";
            }
        }
        #endregion

        #region ISearchViewControl Members

        /// <summary>
        /// Stores the reference only; nothing is read until child controls are built.
        /// </summary>
        public void InitializeSettings(IDictionary<string, string> indexSettings)
        {
            this.settings = indexSettings;
        }

        #endregion
    }
}
