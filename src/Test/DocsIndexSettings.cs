using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Telerik.Cms.Web.UI;
using Telerik.Framework.Search;
using System.IO;

namespace Telerik.Search.Test
{
    /// <summary>
    /// Settings control for the document indexing client.
    /// </summary>
    public class DocsIndexSettings: CompositeControl,ISettingsControl
    {
        private IDictionary<string, string> settings;

        /// <summary>
        /// Gets or sets the control template path
        /// </summary>
        /// <value>The control template path.</value>
        public string ControlTemplatePath
        {
            get
            {
                // A null entry means no path was ever set, so the default template path is used.
                // Assigning null brings the default back.
                object controlTemplatePath = ViewState["ControlTemplatePath"];
                if (controlTemplatePath == null)
                {
                    return "~/Sitefinity/Admin/ControlTemplates/Pages/DocsIndexSettingsControl.ascx";
                }

                return (string)controlTemplatePath;
            }
            set
            {
                ViewState["ControlTemplatePath"] = value;
            }
        }

        /// <summary>
        /// Returns dictionary of web settings.
        /// </summary>
        /// <returns>The settings.</returns>
        public IDictionary<string,string> GetSettings()
        {
            // This replaces the dictionary passed to InitSettings, so afterwards the control holds
            // only the indexDocs key. It must run after CreateChildControls, because ctrlContainer
            // is only assigned there.
            this.settings = new Dictionary<string,string>();

            // bool.ToString gives "True" or "False", which bool.Parse reads back here and in the
            // indexing client.
            this.settings["indexDocs"] = this.ctrlContainer.IndexDocs.Checked.ToString();
           

            return this.settings;
        }

        private Container ctrlContainer;
        private ITemplate controlTemplate;


        /// <summary>
        /// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
        /// </summary>
        protected override void CreateChildControls()
        {
            this.ctrlContainer = new Container(this);
            
            // The template is resolved only once per instance, and later calls reuse it.
            if (controlTemplate == null)
            {
                // If the virtual path does not map to an existing file, the built-in
                // DefaultTemplate is used instead.
                if (File.Exists(this.Page.MapPath(ControlTemplatePath)))
                {
                    this.controlTemplate = this.Page.LoadTemplate(ControlTemplatePath);
                }
                else
                {
                    this.controlTemplate = new DefaultTemplate(this.settings);
                }
            }

            
            // The template must be instantiated before settings are applied, because IndexDocs
            // looks the checkbox up inside the container.
            this.controlTemplate.InstantiateIn(ctrlContainer);

            // A null dictionary (InitSettings never called) or an empty one leaves the checkbox at
            // its default. Any other dictionary must hold an indexDocs value that bool.Parse
            // accepts, or this throws.
            if (this.settings != null && settings.Count > 0)
            {
                this.ctrlContainer.IndexDocs.Checked = bool.Parse(this.settings["indexDocs"]);
            }
           
            this.Controls.Add(ctrlContainer);
        }

        /// <summary>
        /// Sets the passed dictionary object as the control settings data source
        /// </summary>
        /// <param name="indexSettings"></param>
        public void InitSettings(IDictionary<string, string> indexSettings)
        {
            // This has to be called before CreateChildControls for the values to reach the
            // checkbox.
            this.settings = indexSettings;
        }

        /// <summary>
        /// This template is used mainly for design time and is loaded as a default template when the loading of the specified template fails.
        /// </summary>
        protected class DefaultTemplate : ITemplate
        {
            private CheckBox indexDocs;
            IDictionary<string, string> settings;

            /// <summary>
            /// Initializes a new instance of the <see cref="DefaultTemplate"/> class.
            /// </summary>
            /// <param name="settings">The settings.</param>
            public DefaultTemplate(IDictionary<string, string> settings)
            {
                this.settings = settings;
            }

            /// <summary>
            /// Adds the controls of the template to the given container.
            /// </summary>
            /// <param name="container">The <see cref="T:System.Web.UI.Control"/> object to contain the instances of controls from the inline template.</param>
            public void InstantiateIn(Control container)
            {
                HtmlGenericControl fieldSet = new HtmlGenericControl("fieldset");
                indexDocs = new CheckBox();
                // The ID must stay "indexDocs" to match the lookup in Container.IndexDocs.
                indexDocs.ID = "indexDocs";
                indexDocs.Text = "Index Documents: ";
                fieldSet.Controls.Add(indexDocs);

                fieldSet.Controls.Add(new LiteralControl("<br />"));

               
                container.Controls.Add(fieldSet);
            }
        }

        /// <summary>
        /// Container that gives access to the controls of the settings template.
        /// </summary>
        /// <seealso cref="Telerik.Cms.Web.UI.GenericContainer{T}"/>
        protected class Container : GenericContainer<DocsIndexSettings>
        {
            private System.Web.UI.ICheckBoxControl indexDocs;

            /// <summary>
            /// Initializes a new instance of the <see cref="Container"/> class.
            /// </summary>
            /// <param name="owner">The owner.</param>
            public Container(DocsIndexSettings owner) : base(owner) { }

            /// <summary>
            /// Gets the indexing documents checkbox
            /// </summary>
            /// <value>The indexing documents checkbox.</value>
            public ICheckBoxControl IndexDocs
            {
                get
                {
                    // The checkbox is cached once it is found. If no ICheckBoxControl with ID
                    // "indexDocs" exists, this returns null and the callers that read Checked
                    // fail.
                    if (this.indexDocs == null)
                        this.indexDocs = (System.Web.UI.ICheckBoxControl)this.FindControl(typeof(System.Web.UI.ICheckBoxControl), "indexDocs", true);
                    return this.indexDocs;
                }
            }

        }
    }

   
}
