/*
 * Builds the admin editor for an indexing service's sources. Each source saved in ServiceInfo, and
 * each source added during postbacks, gets a row holding its settings control and a remove button,
 * and a repeater below lists every registered source type as an add link. Rows added but not yet
 * saved live only in tempClientControls, and removed saved rows only in removed; both lists travel
 * across postbacks in control state. CreateChildControls rebuilds every row from ServiceInfo minus
 * removed, plus tempClientControls, so the add and remove handlers change those lists and then
 * append a row or rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Framework.Web;
using Telerik.Search.Engine;
using Telerik.Framework.Search;
using Telerik.Cms.Web.UI;
using Telerik.Utilities;
using Telerik.Search.Resources;
using System.Web.UI.HtmlControls;
using Controls = System.Web.UI.WebControls;

namespace Telerik.Search.WebControls.Admin
{
    public class ServiceClients : CompositeControl
    {
        /// <summary>
        /// The layout used through ControlUtils.GetTemplate. LayoutContainer looks up the IDs
        /// sourcesHolder and availableSources by name, so another layout template needs controls
        /// with these IDs.
        /// </summary>
        protected class DefaultLayoutTemplate : ITemplate
        {
            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                HtmlGenericControl header = new HtmlGenericControl("h2");
                header.InnerText = Messages.WhatToIndex;
                container.Controls.Add(header);

                Controls.PlaceHolder holder = new Controls.PlaceHolder();
                holder.ID = "sourcesHolder";
                container.Controls.Add(holder);

                header = new HtmlGenericControl("h2");
                header.InnerText = Messages.AddIndexSources;
                container.Controls.Add(header);

                Repeater availableSources = new Repeater();
                availableSources.ItemTemplate = new ItemTemplate();
                availableSources.ID = "availableSources";
                container.Controls.Add(availableSources);
            }

            /// <summary>
            /// Makes one add link per registered source type. AvailableSources_ItemDataBound finds
            /// it by the ID addItem to wire its command.
            /// </summary>
            private class ItemTemplate : ITemplate
            {
                #region ITemplate Members

                public void InstantiateIn(Control container)
                {
                    LinkButton button = new LinkButton();
                    button.ID = "addItem";
                    button.DataBinding += button_DataBinding;
                    container.Controls.Add(button);
                }


                void button_DataBinding(object sender, System.EventArgs e)
                {
                    // The label is the Name of the IServiceClientInfo bound to this repeater item,
                    // which is the same name AvailableSources_ItemDataBound puts in
                    // CommandArgument.
                    LinkButton button = (LinkButton)sender;
                    button.Text = ((IServiceClientInfo)((RepeaterItem)button.NamingContainer).DataItem).Name;
                }

                #endregion
            }

            #endregion
        }
        /// <summary>
        /// Template for one source row: clientName shows the source's name, settingsHolder receives
        /// its settings control, and removeButton removes the row. ItemsContainer finds these
        /// controls by ID.
        /// </summary>
        protected class DefaultItemTemplate : ITemplate
        {
            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                HtmlGenericControl div = new HtmlGenericControl("div");

                LiteralControl result = new LiteralControl();
                result.ID = "clientName";
                div.Controls.Add(result);

                Controls.PlaceHolder holder = new Controls.PlaceHolder();
                holder.ID = "settingsHolder";
                div.Controls.Add(holder);

                LinkButton linkButton = new LinkButton();
                linkButton.ID = "removeButton";
                linkButton.Text = Messages.RemoveThisSource;
                div.Controls.Add(linkButton);

                container.Controls.Add(div);
            }

            #endregion
        }
        /// <summary>
        /// Gives typed access to the layout's placeholder and repeater, looking each one up once
        /// and then caching it in a field.
        /// </summary>
        protected class LayoutContainer : GenericContainer<ServiceClients>
        {
            private Controls.PlaceHolder sourcesHolder;
            private Repeater availableSources;

            public LayoutContainer(ServiceClients owner): base(owner)
            {
            }

            public Controls.PlaceHolder SourcesHolder
            {
                get
                {
                    if (null == sourcesHolder)
                    {
                        sourcesHolder = FindRequiredControl<Controls.PlaceHolder>("sourcesHolder");
                    }
                    return sourcesHolder;
                }
            }

            public Repeater AvailableSources
            {
                get
                {
                    if (null == availableSources)
                    {
                        availableSources = FindRequiredControl<Repeater>("availableSources");
                    }
                    return availableSources;
                }
            }
        }

        /// <summary>
        /// Wraps one source row. The name and remove controls are cast with as, so a template
        /// control that is not an ITextControl or IButtonControl leaves its property null.
        /// </summary>
        public class ItemsContainer : GenericContainer<ServiceClients>
        {
            private ITextControl clientName;
            private Controls.PlaceHolder settingsHolder;
            private IButtonControl removeButton;

            public ItemsContainer(ServiceClients owner): base(owner)
            {
            }

            public ITextControl ClientName
            {
                get
                {
                    if (null == clientName)
                        clientName = FindRequiredControl<Control>("clientName") as ITextControl;
                    return clientName;
                }
            }

            public Controls.PlaceHolder SettingsHolder
            {
                get
                {
                    if (null == settingsHolder)
                        settingsHolder = FindRequiredControl<Controls.PlaceHolder>("settingsHolder");
                    return settingsHolder;
                }
            }

            public IButtonControl RemoveButton
            {
                get
                {
                    if (null == removeButton)
                        removeButton = FindRequiredControl<Control>("removeButton") as IButtonControl;
                    return removeButton;
                }
            }
        }

        private ITemplate layoutTemplate;
        private ITemplate insertSourceTemplate;
        /// <summary>
        /// Set by CreateChildControls; until then SourcesHolder returns null.
        /// </summary>
        private LayoutContainer layoutContainer;
        private IIndexingServiceInfo service;
        /// <summary>
        /// One entry per source added but not saved, as {name, settings control type name or .ascx
        /// path, settings dictionary}. The entry's list position is the N in its row ID tempN.
        /// </summary>
        private List<object[]> tempClientControls;
        /// <summary>
        /// Guids of saved sources the user removed; it stays null until the first removal.
        /// </summary>
        private List<Guid> removed;

        [BrowsableAttribute(false)]
        [TemplateContainer(typeof(ServiceClients), BindingDirection.TwoWay)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null)]
        public virtual ITemplate LayoutTemplate
        {
            get
            {
                // Resolved once and then cached; a value set later takes effect at the next
                // CreateChildControls.
                if (null == layoutTemplate)
                {
                    layoutTemplate = ControlUtils.GetTemplate<DefaultLayoutTemplate>(LayoutTemplatePath);
                }
                return layoutTemplate;
            }
            set
            {
                layoutTemplate = value;
            }
        }

        [TemplateContainer(typeof(ServiceClients), BindingDirection.TwoWay)]
        [BrowsableAttribute(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null)]
        public virtual ITemplate InsertSourceTemplate
        {
            get
            {
                if (null == insertSourceTemplate)
                {
                    insertSourceTemplate = ControlUtils.GetTemplate<DefaultItemTemplate>(
                        InsertSourceTemplatePath);
                }
                return insertSourceTemplate;
            }
            set
            {
                insertSourceTemplate = value;
            }
        }

        [Category("Appearance")]
        public string LayoutTemplatePath
        {
            get
            {
                // A path set on the control is kept in view state; without one, the default
                // provider's control-panel template path is used.
                object templatePath = ViewState["layoutTemplatePath"];
                return (templatePath != null) ? (string)templatePath
                    : IndexDataProvider.DefaultProviderInstance.ControlPanelIdxProvidersTemplate;
            }
            set
            {
                ViewState["layoutTemplatePath"] = value;
            }
        }

        [Category("Appearance")]
        public string InsertSourceTemplatePath
        {
            get
            {
                // Same pattern as LayoutTemplatePath, but under its own view state key.
                object templatePath = ViewState["controlPanelIdxProviderItemPath"];
                return (templatePath != null) ? (string)templatePath
                    : IndexDataProvider.DefaultProviderInstance.ControlPanelIdxProviderItemTemplate;
            }
            set
            {
                ViewState["controlPanelIdxProviderItemPath"] = value;
            }
        }

        [BrowsableAttribute(false)]
        public IIndexingServiceInfo ServiceInfo
        {
            get
            {
                return service;
            }
            set
            {
                service = value;
            }
        }

        [BrowsableAttribute(false)]
        public Controls.PlaceHolder SourcesHolder
        {
            get
            {
                if (null != layoutContainer)
                    return layoutContainer.SourcesHolder;
                return null;
            }
        }

        [BrowsableAttribute(false)]
        public IList<Guid> RemovedClients
        {
            // Returns the list itself, which is null until a saved row has been removed.
            get
            {
                return removed;
            }
        }

        /// <summary>
        /// Writing nothing here stops CompositeControl from rendering its outer element around the
        /// children.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            return;
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            return;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Registering makes the page call SaveControlState and LoadControlState, so
            // tempClientControls and removed survive postbacks even when view state is off.
            if (null != Page)
                Page.RegisterRequiresControlState(this);
        }
        protected override object SaveControlState()
        {
            // Both lists go out as one two-slot array, and LoadControlState reads them back in the
            // same order.
            return new object[] { tempClientControls, removed };
        }

        protected override void LoadControlState(object savedState)
        {
            if (null != savedState)
            {
                object[] array = (object[])savedState;
                tempClientControls = (List<object[]>)array[0];
                removed = (List<Guid>)array[1];
            }
        }

        protected override void CreateChildControls()
        {
            // Clearing first lets RecreateChildControls rebuild after a removal without leaving
            // the old rows behind.
            Controls.Clear();

            layoutContainer = new LayoutContainer(this);
            LayoutTemplate.InstantiateIn(layoutContainer);

            if (null != service)
            {
                // Saved rows are added first and temporary rows after them, in list order.
                // RemoveButton_Command relies on this order when it counts temporary rows.
                foreach (IServiceClientInfo info in service.ServiceClients)
                {
                    if (null == removed || !removed.Contains(info.ID))
                        AddSourceControl(info);
                }
            }
            if(null != tempClientControls)
            {
                // Temporary rows get IDs temp0, temp1, … from their list position, so a rebuild
                // renumbers them; removing temp1 of three turns the old temp2 into temp1.
                int ix = 0;
                foreach (object[] objs in tempClientControls)
                {
                    AddSourceControl("temp" + ix++, (string)objs[0], (string)objs[1], (IDictionary<string, string>)objs[2]);
                }
            }

            // ItemDataBound wires each add link's command. The repeater is bound only after the
            // container has joined Controls.
            layoutContainer.AvailableSources.ItemDataBound += 
                new RepeaterItemEventHandler(AvailableSources_ItemDataBound);
            layoutContainer.AvailableSources.DataSource = IndexingManager.ServiceClients.Values;
            Controls.Add(layoutContainer);
            layoutContainer.AvailableSources.DataBind();
        }

        private void AddSourceControl(IServiceClientInfo info)
        {
            AddSourceControl(info.ID.ToString(), info.Name, info.SettingsControl, info.Settings);
        }

        private void AddSourceControl(string id, string name, string typeName, IDictionary<string, string> settings)
        {
            Control control;

            // The test is case-insensitive, so "Settings.ASCX" also loads as a user control. Any
            // other string is resolved as a type name and created through its public parameterless
            // constructor.
            if (typeName.ToLower().Contains(".ascx"))
                control = TemplateControl.LoadControl(typeName);
            else
            {
                Type type = TypeResolutionService.ResolveType(typeName);
                control = (Control)Activator.CreateInstance(type);
            }

            ((ISettingsControl)control).InitSettings(settings);

            ItemsContainer container = new ItemsContainer(this);
            // Hyphens of a Guid ID become underscores here. RemoveButton_Command turns them back
            // into hyphens before parsing, and tells saved rows from temporary ones by the
            // 36-character length; "temp0" has only 5.
            container.ID = id.Replace("-", "_");
            InsertSourceTemplate.InstantiateIn(container);
            container.ClientName.Text = name;
            container.SettingsHolder.Controls.Add(control);

            // The command argument keeps the unaltered id, hyphens included, so removal can parse
            // it as a Guid or read the index after "temp".
            container.RemoveButton.CommandArgument = id;
            container.RemoveButton.Command += new CommandEventHandler(RemoveButton_Command);
            layoutContainer.SourcesHolder.Controls.Add(container);
        }

        /// <summary>
        /// Settings typed into temporary rows are copied into tempClientControls, and those typed
        /// into saved rows into their sources in ServiceInfo, before the rebuild, or
        /// RecreateChildControls would reset them to their initial values.
        /// </summary>
        void RemoveButton_Command(object sender, CommandEventArgs e)
        {
            // ix counts only temporary rows, so the n-th temporary row matches entry n of
            // tempClientControls.
            int ix = 0;
            foreach (ItemsContainer container in layoutContainer.SourcesHolder.Controls)
            {
                // The settings control is the only child that AddSourceControl puts in
                // SettingsHolder.
                ISettingsControl control = (ISettingsControl)container.SettingsHolder.Controls[0];
                // A Guid string has 36 characters and tempN IDs are shorter, so the length alone
                // tells saved rows from temporary ones.
                if (container.ID.Length != 36)
                {
                    tempClientControls[ix++][2] = control.GetSettings();
                }
                else
                {
                    Guid savedId = new Guid(container.ID.Replace("_", "-"));
                    // A saved row's settings are merged key by key into the source in ServiceInfo
                    // with the same ID, so keys the control no longer returns keep their old
                    // values.
                    foreach (IServiceClientInfo info in service.ServiceClients)
                    {
                        if (info.ID == savedId)
                        {
                            foreach (KeyValuePair<string, string> pair in control.GetSettings())
                                info.Settings[pair.Key] = pair.Value;
                            break;
                        }
                    }
                }
            }

            string id = (string)e.CommandArgument;
            // A Guid ID is added to removed. Otherwise, for example, "temp2" gives Substring(4) =
            // "2" and removes the third temporary entry.
            if (36 == id.Length)
            {
                if (null == removed)
                    removed = new List<Guid>();
                removed.Add(new Guid(id));
            }
            else
            {
                int index =int.Parse(id.Substring(4));
                tempClientControls.RemoveAt(index);
            }
            // The rebuild drops the removed row and renumbers the temporary ones.
            RecreateChildControls();
        }

        void AvailableSources_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            IServiceClientInfo info = (IServiceClientInfo)e.Item.DataItem;
            // addItem is the link built by ItemTemplate. Its CommandArgument is the source name
            // that AddItem_Command uses as the key into IndexingManager.ServiceClients.
            IButtonControl button = (IButtonControl)e.Item.FindControl("addItem");
            button.CommandArgument = info.Name;
            button.Command += new CommandEventHandler(AddItem_Command);
        }

        /// <summary>
        /// Appends the row straight away, without a rebuild. The id uses Count before the entry is
        /// added, so with two entries the new row is temp2 and its entry lands at index 2. The
        /// registered source's Settings dictionary becomes the row's initial settings and is also
        /// stored in the entry.
        /// </summary>
        void AddItem_Command(object sender, CommandEventArgs e)
        {
            IServiceClientInfo info =
                IndexingManager.ServiceClients[(string)e.CommandArgument];

            if (null == tempClientControls)
                tempClientControls = new List<object[]>();

            string id = "temp" + tempClientControls.Count;
            AddSourceControl(id, info.Name, info.SettingsControl, info.Settings);
            object[] item = new object[] { info.Name, info.SettingsControl, info.Settings };
            tempClientControls.Add(item);
        }
    }
}
