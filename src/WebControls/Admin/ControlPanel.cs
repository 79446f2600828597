/*
 * Admin screen for search indexes that switches among a main list, a create form and an edit form.
 * The current mode and selected service ID are kept in control state, so they survive postbacks.
 * Setting DisplayMode marks child controls for rebuilding, and CreateChildControls then
 * instantiates the matching template into a MainScreenContainer or an IndexDetailsContainer.
 * Button commands from those templates reach AddServiceButton_Command, EditServiceButton_Command
 * and Service_Command. These create, save, index or delete services through IndexDataManager and
 * then return to the main screen. Saving and deleting reinitialize the IndexingManager service
 * when one is available, and each listed index shows its statistics plus one settings view per
 * client.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.HtmlControls;
using System.Web.UI.Design;
using System.Collections;
using Telerik.Utilities;
using Telerik.Cms.Web.UI;
using Telerik.Personalization;
using Telerik.Search.Engine;
using Telerik.Search.Common;
using Telerik.Web;
using Telerik.Framework;
using Telerik.Framework.Web;
using System.Security.Permissions;
using Telerik.Search.Resources;
using Telerik.Framework.Search;
using System.IO;

namespace Telerik.Search.WebControls.Admin
{
    public class ControlPanel : ControlPanelBase
    {
        #region Enumerations

        /// <summary>
        /// Stored in control state as the first element of the saved array. CreateChildControls
        /// treats any value outside these three as the main screen.
        /// </summary>
        protected enum DisplayModes
        {
            MainScreen,
            CreateNew,
            Edit
        }
        #endregion

        #region Internal Subclass(es)

        /// <summary>
        /// Type argument given to ControlUtils.GetTemplate for LayoutTemplate. It adds a title,
        /// pattern labels, a button with ID "btnSpider" and an empty label with ID "lblStatus".
        /// </summary>
        protected class DefaultMainScreenTemplate : ITemplate
        {
            void ITemplate.InstantiateIn(Control container)
            {
                Label lblTitle = new Label();
                lblTitle.Text = Messages.ControlPanel_lblTitle_Text;
                container.Controls.Add(lblTitle);

                // lblPatterns
                Label lblPatterns = new Label();
                lblPatterns.Text = Messages.ControlPanel_lblPatterns_Text;
                container.Controls.Add(lblPatterns);

                // lblPatternsDesc
                Label lblPatternsDesc = new Label();
                lblPatternsDesc.Text = Messages.ControlPanel_lblPatternsDesc_Text;
                container.Controls.Add(lblPatternsDesc);

                // btnSpider
                Button btnSpider = new Button();
                btnSpider.ID = "btnSpider";
                btnSpider.Text = Messages.ControlPanel_btnSpider_Text;
                container.Controls.Add(btnSpider);

                // lblStatus
                Label lblStatus = new Label();
                lblStatus.ID = "lblStatus";
                lblStatus.Text = string.Empty;
                container.Controls.Add(lblStatus);
            }
        }

        /// <summary>
        /// Typed accessors over the controls created by the main-screen template. Each lookup runs
        /// on first access and is cached in its field.
        /// </summary>
        protected class MainScreenContainer : GenericContainer<ControlPanel>
        {
            #region Private fields

            private IButtonControl createIndex = null;
            private PlaceHolder emptyWindow = null;
            private Repeater indexes;
            private IButtonControl addServiceButton = null;
            private HtmlGenericControl faqSection;
            #endregion

            #region Constructor

            public MainScreenContainer(ControlPanel owner) : base(owner)
            { }

            #endregion

            #region Control accessors

            public Repeater Indexes
            {
                get
                {
                    if (this.indexes == null)
                        this.indexes = this.FindRequiredControl<Repeater>("indexes");
                    return this.indexes;
                }
            }

            public IButtonControl AddServiceButton
            {
                get
                {
                    if (this.addServiceButton == null)
                        this.addServiceButton = this.FindRequiredControl<Control>("addServiceButton") as IButtonControl;
                    return this.addServiceButton;
                }
            }

            public PlaceHolder EmptyWindow
            {
                get
                {
                    if (this.emptyWindow == null)
                        this.emptyWindow = this.FindRequiredControl<PlaceHolder>("emptyWindow");
                    return this.emptyWindow;
                }
            }

            public IButtonControl CreateFirstIndex
            {
                get
                {
                    if (this.createIndex == null)
                        this.createIndex = FindControl(typeof(IButtonControl), "createNewEmpty", true) as IButtonControl;

                    return this.createIndex;
                }
            }

            /// <summary>
            /// FindOptionalControl can give null, so callers check FaqSection before setting
            /// visibility. A null result is looked up again on each access, because the cache test
            /// sees null.
            /// </summary>
            public HtmlGenericControl FaqSection
            {
                get
                {
                    if (this.faqSection == null)
                        this.faqSection = this.FindOptionalControl<HtmlGenericControl>("divFaq");
                    return this.faqSection;
                }
            }
            #endregion
        }

        /// <summary>
        /// Type argument given to ControlUtils.GetTemplate for EditInsertTemplate; it adds the same
        /// controls as DefaultMainScreenTemplate.
        /// </summary>
        protected class DefaultIndexDetailsTemplate : ITemplate
        {
            void ITemplate.InstantiateIn(Control container)
            {
                Label lblTitle = new Label();
                lblTitle.Text = Messages.ControlPanel_lblTitle_Text;
                container.Controls.Add(lblTitle);

                // lblPatterns
                Label lblPatterns = new Label();
                lblPatterns.Text = Messages.ControlPanel_lblPatterns_Text;
                container.Controls.Add(lblPatterns);

                // lblPatternsDesc
                Label lblPatternsDesc = new Label();
                lblPatternsDesc.Text = Messages.ControlPanel_lblPatternsDesc_Text;
                container.Controls.Add(lblPatternsDesc);

                // btnSpider
                Button btnSpider = new Button();
                btnSpider.ID = "btnSpider";
                btnSpider.Text = Messages.ControlPanel_btnSpider_Text;
                container.Controls.Add(btnSpider);

                // lblStatus
                Label lblStatus = new Label();
                lblStatus.ID = "lblStatus";
                lblStatus.Text = string.Empty;
                container.Controls.Add(lblStatus);
            }
        }

        /// <summary>
        /// Accessors for the create and edit form. All of them except FaqSection go through
        /// FindRequiredControl. Sources is the ServiceClients control whose item containers and
        /// RemovedClients list drive the client updates on save.
        /// </summary>
        protected class IndexDetailsContainer : GenericContainer<ControlPanel>
        {
            #region Private fields

            private ITextControl nameTextBox;
            private ITextControl descriptionTextBox;
            private ITextControl patternsTextBox;
            private IButtonControl saveButton;
            private IButtonControl cancelButton;
            private IButtonControl backButton;
            private ServiceClients sources;
            private HtmlGenericControl faqSection;
            #endregion

            #region Constructor

            public IndexDetailsContainer(ControlPanel owner) : base(owner)
            { }

            #endregion

            #region Control accessors

            public ITextControl NameTextBox
            {
                get
                {
                    if (this.nameTextBox == null)
                        this.nameTextBox = this.FindRequiredControl<Control>("txtName") as ITextControl;

                    return this.nameTextBox;
                }
            }

            public ITextControl DescriptionTextBox
            {
                get
                {
                    if (this.descriptionTextBox == null)
                        this.descriptionTextBox = this.FindRequiredControl<Control>("txtDescription") as ITextControl;

                    return this.descriptionTextBox;
                }
            }

            public IButtonControl SaveButton
            {
                get
                {
                    if (this.saveButton == null)
                        this.saveButton = this.FindRequiredControl<Control>("saveButton") as IButtonControl;

                    return this.saveButton;
                }
            }

            public IButtonControl CancelButton
            {
                get
                {
                    if (this.cancelButton == null)
                        this.cancelButton = this.FindRequiredControl<Control>("cancelButton") as IButtonControl;

                    return this.cancelButton;
                }
            }


            public IButtonControl BackButton
            {
                get
                {
                    if (this.backButton == null)
                        this.backButton = this.FindRequiredControl<Control>("backButton") as IButtonControl;

                    return this.backButton;
                }
            }

            public ServiceClients Sources
            {
                get
                {
                    if (this.sources == null)
                    {
                        this.sources = this.FindRequiredControl<ServiceClients>("sources");
                    }
                    return this.sources;
                }
            }

            public HtmlGenericControl FaqSection
            {
                get
                {
                    if (this.faqSection == null)
                        this.faqSection = this.FindOptionalControl<HtmlGenericControl>("divFaq");
                    return this.faqSection;
                }
            }
            #endregion
        }
        #endregion

        #region Private fields

        /// <summary>
        /// Created with the control, so every handler in one request works through the same manager
        /// instance.
        /// </summary>
        private IndexDataManager dataManager = new IndexDataManager();
        /// <summary>
        /// Read and written directly by LoadControlState and CreateChildControls. Other code goes
        /// through DisplayMode so that the rebuild flag is reset.
        /// </summary>
        private DisplayModes displayMode;
        private ITemplate layoutTemplate;
        private ITemplate editInsertTemplate;
        /// <summary>
        /// Empty on the main screen and in create mode. Service_Command sets it from a row button's
        /// argument before switching mode, and it is saved in control state at index 1.
        /// </summary>
        private Guid serviceId;
        private IndexDetailsContainer detailCnt;
        private MainScreenContainer mainCnt;
        private string title;
        #endregion

        #region Public/Protected Properties

        public override string Title
        {
            get
            {
                // CreateChildControls assigns a title for each mode, so this fallback applies only
                // before children are built or when the stored title is empty.
                return String.IsNullOrEmpty(this.title) ? Messages.ModuleTitle : this.title;
            }
            set { this.title = value; }
        }

        protected DisplayModes DisplayMode
        {
            get
            {
                return this.displayMode;
            }
            set
            {
                this.displayMode = value;
                // Clearing the flag makes the next EnsureChildControls call run
                // CreateChildControls again, so a command handler's mode change rebuilds the
                // screen within the same request.
                this.ChildControlsCreated = false;
            }
        }

        /// <summary>
        /// Gets or sets the layout template used to create the content structure for the <see cref="ControlPanel"/>.
        /// </summary>
        /// <returns>An <see cref="T:System.Web.UI.ITemplate"/> that defines the layout to which the data-bound controls are added.</returns>
        [TemplateContainer(typeof(ControlPanel), BindingDirection.OneWay)]
        [DefaultValue(null)]
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual ITemplate LayoutTemplate
        {
            get
            {
                if (this.layoutTemplate == null)
                {
                    // Loaded once from LayoutTemplatePath and cached; assigning LayoutTemplate
                    // directly bypasses the path.
                    this.layoutTemplate = ControlUtils.GetTemplate<DefaultMainScreenTemplate>(this.LayoutTemplatePath);
                }
                return this.layoutTemplate;
            }
            set { this.layoutTemplate = value; }
        }

        [Category("Appearance")]
        public string LayoutTemplatePath
        {
            get
            {
                object templatePath = this.ViewState["layoutTemplatePath"];
                if (templatePath != null)
                    return (string)templatePath;

                // Without a ViewState value, the path comes from the default IndexDataProvider
                // instance.
                return IndexDataProvider.DefaultProviderInstance.ControlPanelMainTemplate;
            }
            set
            {
                this.ViewState["layoutTemplatePath"] = value;
            }
        }

        /// <summary>
        ///  Gets or sets the detail details template used to create the content structure.
        /// </summary>
        /// <returns>An <see cref="T:System.Web.UI.ITemplate"/> that defines the layout to which the data-bound controls are added.</returns>
        [TemplateContainer(typeof(ControlPanel), BindingDirection.OneWay)]
        [DefaultValue(null)]
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual ITemplate EditInsertTemplate
        {
            get
            {
                if (this.editInsertTemplate == null)
                {
                    // Loaded once from EditInsertTemplatePath and cached; assigning
                    // EditInsertTemplate directly bypasses the path.
                    this.editInsertTemplate = ControlUtils.GetTemplate<DefaultIndexDetailsTemplate>(this.EditInsertTemplatePath);
                }
                return this.editInsertTemplate;
            }
            set { this.editInsertTemplate = value; }
        }

        [Category("Appearance")]
        public string EditInsertTemplatePath
        {
            get
            {
                object templatePath = this.ViewState["editInsertTemplatePath"];
                if (templatePath != null)
                    return (string)templatePath;

                return IndexDataProvider.DefaultProviderInstance.ControlPanelDetailsTemplate;
            }
            set
            {
                this.ViewState["editInsertTemplatePath"] = value;
            }
        }
        #endregion

        #region Control Methods
        /// <summary>
        /// The empty overrides keep the base class from writing an outer tag, so only the child
        /// controls are rendered.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            //nothing here
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            //nothing here
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (this.Page != null)
            {
                // Without this registration ASP.NET does not call SaveControlState and
                // LoadControlState, and the mode and selected service would be lost on postback.
                this.Page.RegisterRequiresControlState(this);
            }
        }

        protected override void LoadControlState(object savedState)
        {
            if (savedState != null)
            {
                // The order matches SaveControlState: index 0 holds the mode and index 1 the
                // service GUID. The fields are set directly, so the rebuild flag is left alone.
                object[] states = (object[])savedState;
                this.displayMode = (DisplayModes)states[0];
                this.serviceId = (Guid)states[1];
            }
        }

        protected override object SaveControlState()
        {
            // Both values are saved even on the main screen, where serviceId is Guid.Empty.
            object[] states = new object[2];
            states[0] = this.displayMode;
            states[1] = this.serviceId;
            return states;
        }

        protected override void CreateChildControls()
        {
            // Clearing first matters when a mode change forces a second build in one request;
            // without it the old container would stay beside the new one.
            this.Controls.Clear();
            if (this.displayMode == DisplayModes.MainScreen)
            {
                LoadMainScreenTemplate();
                this.title = Messages.ModuleTitle;
            }
            else if (this.displayMode == DisplayModes.CreateNew)
            {
                // Guid.Empty marks the form as new. It becomes the save button's argument, and
                // LoadIndexDetailsTemplate skips loading stored values.
                this.serviceId = Guid.Empty;
                LoadIndexDetailsTemplate();
                this.title = Messages.ModuleTitle + " > " + Messages.CreateNewIndexTitle;
            }
            else if (this.displayMode == DisplayModes.Edit)
            {
                LoadIndexDetailsTemplate();
                // For example, a service named News gives ModuleTitle followed by " > News".
                // GetService must find serviceId here, and Service_Command sets it before
                // switching to Edit.
                this.title = Messages.ModuleTitle + " > " + this.dataManager.GetService(this.serviceId).Name;
            }
            else
                LoadMainScreenTemplate();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The empty-state placeholder is shown only on the main screen with zero services;
            // with one or more services it is hidden.
            if (this.mainCnt != null && this.mainCnt.EmptyWindow != null
                && this.displayMode == DisplayModes.MainScreen)
                this.mainCnt.EmptyWindow.Visible = this.dataManager.GetServices().Count == 0;

            if (this.Page != null)
                this.Page.ClientScript.RegisterClientScriptResource(typeof(ControlPanel), "Telerik.Search.Resources.Search.js");
        }
        #endregion

        #region Methods

        private void LoadMainScreenTemplate()
        {
            // Reset on the main screen so that an earlier selection does not carry into later
            // commands.
            this.serviceId = Guid.Empty;
            this.mainCnt = new MainScreenContainer(this);
            this.LayoutTemplate.InstantiateIn(this.mainCnt);

            // Both the first-index button and the add button lead to create mode through the same
            // handler.
            this.mainCnt.CreateFirstIndex.Command += AddServiceButton_Command;
            this.mainCnt.AddServiceButton.Command += AddServiceButton_Command;

            this.mainCnt.Indexes.ItemDataBound += Indexes_ItemDataBound;
            // Binding happens each time the main screen is built. This runs Indexes_ItemDataBound,
            // which attaches the row command handlers.
            this.mainCnt.Indexes.DataSource = dataManager.GetServices();

            if (this.mainCnt.FaqSection != null)
            {
                // The global "showFaq" value defaults to true when it has never been stored.
                this.mainCnt.FaqSection.Visible = PersonalizationManager.DefaultInstance.GetGlobalValue<bool>("showFaq", true);
            }

            this.Controls.Add(this.mainCnt);

            this.mainCnt.Indexes.DataBind();
        }

        private void LoadIndexDetailsTemplate()
        {
            this.detailCnt = new IndexDetailsContainer(this);
            this.EditInsertTemplate.InstantiateIn(this.detailCnt);

            // The save button carries serviceId as a string. EditServiceButton_Command parses it
            // back to choose between creating (Guid.Empty) and updating.
            this.detailCnt.SaveButton.CommandName = "Save";
            this.detailCnt.SaveButton.CommandArgument = this.serviceId.ToString();
            this.detailCnt.SaveButton.Command += EditServiceButton_Command;

            this.detailCnt.CancelButton.CommandName = "Cancel";
            this.detailCnt.CancelButton.Command += EditServiceButton_Command;

            // The back and cancel buttons both send "Cancel", which only returns to the main
            // screen.
            this.detailCnt.BackButton.CommandName = "Cancel";
            this.detailCnt.BackButton.Command += EditServiceButton_Command;

            // Only edit mode fills the form from the stored service; in create mode the fields
            // keep the template's contents.
            if (this.serviceId != Guid.Empty)
            {
                IIndexingServiceInfo serviceInfo = this.dataManager.GetService(this.serviceId);
                this.detailCnt.NameTextBox.Text = serviceInfo.Name;
                this.detailCnt.DescriptionTextBox.Text = serviceInfo.Description;
                this.detailCnt.Sources.ServiceInfo = serviceInfo;
            }

            if (this.detailCnt.FaqSection != null)
            {
                this.detailCnt.FaqSection.Visible = PersonalizationManager.DefaultInstance.GetGlobalValue<bool>("showFaq", true);
            }

            this.Controls.Add(this.detailCnt);
        }

        /// <summary>
        /// Deletes the index folder for serviceName while holding the SyncManager lock of that
        /// name. Releasing the lock and deleting the parent folder run in finally, whether or not
        /// the first delete succeeds.
        /// </summary>
        private void DeleteServiceHolder(string serviceName)
        {
            DirectoryInfo di = new DirectoryInfo(PathUtil.GetIndexPhysicalPath(serviceName));
            try
            {
                SyncManager.ObtainLock(serviceName);
                di.Delete(true);
            }
            finally
            {
                SyncManager.Release(serviceName);
                di.Parent.Delete(true);
            }
        }
        #endregion

        #region Event Handlers

        private void AddServiceButton_Command(object sender, CommandEventArgs e)
        {
            // The mode change triggers a rebuild, and CreateChildControls then clears serviceId
            // for the new form.
            this.DisplayMode = DisplayModes.CreateNew;
        }

        /// <summary>
        /// Handles the detail form's save, cancel and back buttons. A completed save or any other
        /// command returns to the main screen. A name clash returns early and leaves the form
        /// showing with an error.
        /// </summary>
        private void EditServiceButton_Command(object sender, CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "Save":
                    {
                        // The argument is the GUID string set in LoadIndexDetailsTemplate.
                        Guid _serviceId = new Guid((string)e.CommandArgument);
                        // Surrounding spaces are dropped, so " News " is checked and saved as
                        // "News".
                        string serviceName = detailCnt.NameTextBox.Text.Trim();

                        IIndexingServiceInfo service;

                        if (_serviceId == Guid.Empty)
                        {
                            // A new name is checked in lower case against the registered indexing
                            // services; a clash shows the validation message and nothing is saved.
                            if (IndexingManager.IndexingServices.ContainsKey(serviceName.ToLower()))
                            {
                                this.detailCnt.ShowMessage(Messages.IndexingServiceNameValidationMsg, MessageMode.Error);
                                return;
                            }
                            
                            service = this.dataManager.CreateService(serviceName, detailCnt.DescriptionTextBox.Text);
                        }
                        else
                        {
                            service = this.dataManager.GetService(_serviceId);

                            // The clash check is skipped when the name is unchanged apart from
                            // case. Renaming "News" to "news" needs no lookup, while renaming it
                            // to "Blog" is refused if "blog" is already registered.
                            if (!service.Name.Equals(serviceName, StringComparison.OrdinalIgnoreCase) 
                                && IndexingManager.IndexingServices.ContainsKey(serviceName.ToLower()))
                            {
                                this.detailCnt.ShowMessage(Messages.IndexingServiceNameValidationMsg, MessageMode.Error);
                                return;
                            }

                            service.Name = serviceName;
                            service.Description = detailCnt.DescriptionTextBox.Text;
                        }
                        // Every saved service gets this fixed pattern, whatever the form contains.
                        service.SearchPattern = "*.aspx";

                        // The service is saved before any client is created or updated for it.
                        dataManager.SaveService(service);
                        // Clients removed in the form are deleted by ID; a null list means none
                        // were removed.
                        if (detailCnt.Sources.RemovedClients != null)
                        {
                            foreach (Guid id in detailCnt.Sources.RemovedClients)
                            {
                                dataManager.DeleteClient(id);
                            }
                        }

                        // Each item container in SourcesHolder stands for one client shown in the
                        // form, whether existing or newly added.
                        foreach (ServiceClients.ItemsContainer item in detailCnt.Sources.SourcesHolder.Controls)
                        {
                            IServiceClientInfo info;
                            // A 36-character ID is read as an existing client's GUID, with
                            // underscores in place of hyphens because control IDs cannot contain
                            // hyphens. Any other length is taken as a client added in this form,
                            // and a new client is created for the service.
                            if (item.ID.Length == 36)
                                info = dataManager.GetClient(new Guid(item.ID.Replace("_", "-")));
                            else
                                info = dataManager.CreateClient(service);

                            // The first control in SettingsHolder must implement ISettingsControl,
                            // or the cast throws. Its assembly-qualified type name is recorded
                            // with the client.
                            ISettingsControl settingsControl = (ISettingsControl)item.SettingsHolder.Controls[0];
                            info.Name = item.ClientName.Text;
                            info.SettingsControl = settingsControl.GetType().AssemblyQualifiedName;
                            // Clearing before copying means keys the settings control no longer
                            // returns are dropped rather than kept from an earlier save.
                            info.Settings.Clear();
                            IDictionary<string, string> settings = settingsControl.GetSettings();
                            foreach (KeyValuePair<string, string> pair in settings)
                            {
                                info.Settings[pair.Key] = pair.Value;
                            }
                            dataManager.SaveClient(info);
                        }
                        // The manager is reinitialized only when the service host supplies one.
                        IndexingManager manager = ServiceHost.GetService<IndexingManager>();
                        if (manager != null)
                        {
                            manager.Initialize();
                        }
                        this.DisplayMode = DisplayModes.MainScreen;
                        break;
                    }
                case "Cancel":
                // Any command other than Save, including Cancel, returns to the main screen
                // without saving.
                default:
                    {
                        this.DisplayMode = DisplayModes.MainScreen;
                        break;
                    }
            }
        }

        private void Indexes_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator rows carry no data item, so only item and alternating
            // rows are filled.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                IIndexingServiceInfo info = (IIndexingServiceInfo)e.Item.DataItem;
                IButtonControl indexButton = e.Item.FindControl("indexButton") as IButtonControl;
                IButtonControl editButton = e.Item.FindControl("editButton") as IButtonControl;
                IButtonControl deleteButton = e.Item.FindControl("deleteButton") as IButtonControl;
                ITextControl words = e.Item.FindControl("words") as ITextControl;
                ITextControl pages = e.Item.FindControl("pages") as ITextControl;
                ITextControl date = e.Item.FindControl("date") as ITextControl;

                string serviceId = info.ID.ToString();
                // Statistics are looked up by service name, not by ID. The date is written in the
                // "g" format, a short date followed by a short time.
                IndexingStatistics statistics = SearchManager.GetIndexingStatistics(info.Name);
                words.Text = statistics.IndexedTermsCount.ToString();
                pages.Text = statistics.SpideredPagesCount.ToString();
                date.Text = statistics.LastIndexedDate.ToString("g");

                // All three buttons carry the same service GUID string and route to
                // Service_Command, which parses it back and switches on CommandName.
                indexButton.CommandName = "Index";
                indexButton.CommandArgument = serviceId;
                indexButton.Command += Service_Command;

                editButton.CommandName = "Edit";
                editButton.CommandArgument = serviceId;
                editButton.Command += Service_Command;

                deleteButton.CommandName = "Delete";
                deleteButton.CommandArgument = serviceId;
                deleteButton.Command += Service_Command;

                Repeater r = e.Item.FindControl("clientsRepeater") as Repeater;
                // The nested clients repeater is optional in the template. When present it is
                // bound to this service's clients, one settings view per client.
                if (r != null)
                {
                    r.ItemDataBound += new RepeaterItemEventHandler(clientsRepeater_ItemDataBound);
                    r.DataSource = info.ServiceClients;
                    r.DataBind();
                }
            }
        }

        private void Service_Command(object sender, CommandEventArgs e)
        {
            // serviceId is set before the switch, so Edit mode's rebuild and the saved control
            // state see the chosen service.
            this.serviceId = new Guid((string)e.CommandArgument);
            switch (e.CommandName)
            {
                case "Index":
                    {
                        IIndexingService service = new IndexingService(this.dataManager.GetService(this.serviceId));
                        int timeout = this.Context.Server.ScriptTimeout;
                        // ScriptTimeout is in seconds, so indexing may run up to 4800 s (80
                        // minutes) in this request. The finally block restores the previous value
                        // and disposes the service even if Index throws.
                        this.Context.Server.ScriptTimeout = 4800;
                        try
                        {
                            service.Index(false);
                        }
                        finally
                        {
                            this.Context.Server.ScriptTimeout = timeout;
                            service.DisposeService();
                        }
                        this.DisplayMode = DisplayModes.MainScreen;
                        break;
                    }
                case "Edit":
                    {
                        this.DisplayMode = DisplayModes.Edit;
                        break;
                    }
                case "Delete":
                    {
                        // The record is deleted first, then the folder on disk; the manager is
                        // reinitialized afterwards if one is available.
                        IIndexingServiceInfo info = this.dataManager.GetService(this.serviceId);
                        this.dataManager.DeleteService(info);
                        DeleteServiceHolder(info.Name);
                        IndexingManager manager = ServiceHost.GetService<IndexingManager>();
                        if (manager != null)
                            manager.Initialize();
                        this.DisplayMode = DisplayModes.MainScreen;
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds one settings view for each client row of a service in the nested repeater.
        /// </summary>
        private void clientsRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {            
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                IServiceClientInfo info = (IServiceClientInfo)e.Item.DataItem;
                // The view path comes from the entry IndexingManager registers under this client's
                // name.
                string settingsControlPath = IndexingManager.ServiceClients[info.Name].ViewSettingsControl;
                foreach(IModule m in ModuleManager.WebModules.Values)
                {
                    if (m is IIndexingSupportModule)
                    {
                        foreach(IServiceClientInfo c in ((IIndexingSupportModule)m).GetSeviceClients())
                        {
                            if (c.ClientType == info.ClientType)
                            {
                                break;
                            }
                        }
                    }
                }

                PlaceHolder viewSettingsControl = (PlaceHolder)e.Item.FindControl("viewSettingsControl");
                if (viewSettingsControl != null)
                {
                    Control control;
                    // A path containing ".ascx" anywhere, in any case, is loaded as a user
                    // control; "~/Views/Settings.ascx" goes to LoadControl, for example. Anything
                    // else is resolved as a type name and created through its parameterless
                    // constructor.
                    if (settingsControlPath.LastIndexOf(".ascx", StringComparison.OrdinalIgnoreCase) != -1)
                        control = this.TemplateControl.LoadControl(settingsControlPath);
                    else
                    {
                        Type viewControlType = TypeResolutionService.ResolveType(settingsControlPath);
                        control = (Control)Activator.CreateInstance(viewControlType);
                    }

                    ((ISearchViewControl)control).InitializeSettings(info.Settings);
                    // The control must implement ISearchViewControl, or the cast above throws.
                    // Settings are handed over before the control joins the tree, because
                    // SearchViewControl reads them when it builds its children.
                    viewSettingsControl.Controls.Add(control);
                }
            }

        }

        #endregion
    }
}
