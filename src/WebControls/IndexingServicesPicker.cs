/*
 * Edits a SearchBox's index catalogue as a radio list of indexing service names.
 * CreateChildControls instantiates the layout template and binds its list rblServices to
 * IndexingManager.IndexingServices. The Value setter rebuilds the list and selects the entry for
 * the edited SearchBox's IndexCatalogue, and the getter returns the text of the selected entry.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Framework.Web;
using Telerik.Search.Engine;
using Telerik.Cms.Web.UI;

namespace Telerik.Search.WebControls
{
    public class IndexingServicesPicker : WebUITypeEditor<string>
    {
        /// <summary>
        /// Binds the list itself and selects the first item. CreateChildControls binds the list
        /// again, whichever template is in use.
        /// </summary>
        private class DefaultTemplate : ITemplate
        {
            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                RadioButtonList servicesList = new RadioButtonList();
                servicesList.ID = "rblServices";
                servicesList.DataSource = IndexingManager.IndexingServices;
                // "key" takes each service's Key. With no DataValueField, an item's value falls
                // back to its text, so FindByValue in the Value setter matches by name.
                servicesList.DataTextField = "key";
                servicesList.DataBind();

                if (servicesList.Items.Count > 0)
                    servicesList.Items[0].Selected = true;

                container.Controls.Add(servicesList);
            }

            #endregion
        }
        public class IndexingPickerContainer : GenericContainer<IndexingServicesPicker>
        {
            private RadioButtonList servicesList;

            public IndexingPickerContainer(IndexingServicesPicker owner): base(owner)
            {
            }

            public RadioButtonList ServicesList
            {
                get
                {
                    if (null == servicesList)
                    {
                        // The lookup runs once and the result is cached; each CreateChildControls
                        // makes a new container, so the cache starts empty again.
                        servicesList = FindRequiredControl<RadioButtonList>("rblServices");
                    }
                    return servicesList;
                }
            }
        }

        private IndexingPickerContainer container;
        private ITemplate layoutTemplate;

        public override string Value
        {
            get
            {
                // Returns the text, which is the service name, of the currently selected radio
                // item.
                return container.ServicesList.Items[container.ServicesList.SelectedIndex].Text;
            }
            set
            {
                // Rebuilds first so the list is freshly bound. The selection then comes from
                // IndexCatalogue of the SearchBox in TypeContainer, not from the assigned value.
                RecreateChildControls();
                if (null != container)
                {
                    container.ServicesList.ClearSelection();
                    ListItem item = container.ServicesList.Items.FindByValue((TypeContainer as SearchBox).IndexCatalogue);
                    // When the catalogue matches no item, the first item is selected, provided the
                    // list has items and none is selected yet.
                    if (null != item) 
                        item.Selected = true;
                    else if (0 < container.ServicesList.Items.Count
                        && -1 == container.ServicesList.SelectedIndex)
                        container.ServicesList.Items[0].Selected = true;
                }
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null)]
        [TemplateContainer(typeof(IndexingServicesPicker), BindingDirection.OneWay)]
        [Browsable(false)]
        public ITemplate LayoutTemplate
        {
            get
            {
                if (null == layoutTemplate)
                {
                    layoutTemplate = ControlUtils.GetTemplate<DefaultTemplate>(LayoutTemplatePath);
                }
                return layoutTemplate;
            }
            set
            {
                layoutTemplate = value;
            }
        }

        [Category("Appearance")]
        public string LayoutTemplatePath
        {
            get
            {
                // A path set on the control is kept in view state; without one, the default
                // provider's picker template path is used.
                object templatePath = ViewState["layoutTemplatePath"];
                return (templatePath != null) ? (string)templatePath
                    : IndexDataProvider.DefaultProviderInstance.IndexingServicesPickerTemplate;
            }
            set
            {
                ViewState["layoutTemplatePath"] = value;
            }
        }

        protected IndexingPickerContainer Container
        {
            get
            {
                return container;
            }
        }


        #region Control methods

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            container = new IndexingPickerContainer(this);
            LayoutTemplate.InstantiateIn(container);

            // Binding here fills rblServices whether the default template or a template loaded
            // from LayoutTemplatePath created it.
            container.ServicesList.DataSource = IndexingManager.IndexingServices;
            container.ServicesList.DataTextField = "key";
            container.ServicesList.DataBind();

            Controls.Add(Container);
        }

        #endregion Control methods
    }
}
