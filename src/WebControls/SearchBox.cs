/*
 * Renders a search text box and button, and at prerender registers a startup script that gives the
 * Search.js client code the results URL, word mode, index catalogue and the two client IDs. The
 * layout template supplies controls with the IDs queryText and searchButton, which Container
 * finds. When the query string carries SearchQuery and a matching IndexCatalogue, the box fills in
 * the text. Through IEmptyControl it reports itself empty, with a message, when the results URL or
 * catalogue is unset or the index folder is missing.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;

using Telerik.Framework.Web;
using Telerik.Framework.Web.Design;
using Telerik.Web;
using Telerik.Cms.Web.UI;
using System.Web;
using Telerik.Search.Common;
using Telerik.Search.Resources;

namespace Telerik.Search.WebControls
{
    [ToolboxData("<{0}:SearchBox runat=\"server\"></{0}:SearchBox>")]
    [DefaultProperty("SearchResultsUrl")]
    [ControlDesignerAttribute("Telerik.Search.WebControls.SearchBoxControlDesigner, Telerik.Search")]
    [ToolboxItem(typeof(SearchBoxToolboxItem))]
    public class SearchBox : CompositeControl, IEmptyControl
    {
        /// <summary>
        /// Sent to the script by name through ToString. AnyWord takes the value 2.
        /// </summary>
        public enum WordsModes
        {
            AllWords = 1,
            AnyWord
        }
        protected class DefaultTemplate : ITemplate
        {
            #region ITemplate Members

            public void InstantiateIn(Control container)
            {
                TextBox textBox = new TextBox();
                textBox.Text = string.Empty;
                textBox.Width = 150;
                textBox.ID = "queryText";
                container.Controls.Add(textBox);

                HtmlInputButton searchButton = new HtmlInputButton();
                searchButton.Value = Messages.SearchBox_btnSearch_Text;
                searchButton.ID = "searchButton";
                container.Controls.Add(searchButton);
            }

            #endregion
        }
        /// <summary>
        /// SearchButton is typed only as IAttributeAccessor, so the template may use any such
        /// control; OnPreRender casts both controls to Control for their client IDs.
        /// </summary>
        protected class Container : GenericContainer<SearchBox>
        {
            private ITextControl queryText;
            private IAttributeAccessor searchButton;

            public Container(SearchBox owner)
                : base(owner)
            {
            }

            public ITextControl QueryText
            {
                get
                {
                    if (null == queryText)
                    {
                        queryText = FindRequiredControl<Control>("queryText") as ITextControl;
                    }
                    return queryText;
                }
            }

            public IAttributeAccessor SearchButton
            {
                get
                {
                    if (null == searchButton)
                    {
                        searchButton = FindRequiredControl<Control>("searchButton") as IAttributeAccessor;
                    }
                    return searchButton;
                }
            }
        }

        /// <summary>
        /// AllWords is used unless WordsMode is set.
        /// </summary>
        private WordsModes wordsMode = WordsModes.AllWords;
        private string searchResultsUrl;
        private string indexCatalogue;
        protected ITemplate layoutTemplate;
        protected Container layoutCnt;

        [Category("Settings")]
        public WordsModes WordsMode
        {
            get
            {
                return wordsMode;
            }
            set
            {
                wordsMode = value;
            }
        }

        [Category("Results")]
        [WebEditorAttribute("Telerik.Cms.Web.UI.UrlEditorWrapper, Telerik.Cms")]
        public string ResultUrl
        {
            get
            {
                return searchResultsUrl;
            }
            set
            {
                searchResultsUrl = value;
            }
        }

        /// <summary>
        /// Edited through IndexingServicesPicker. CreateChildControls compares it with the query
        /// string, and IsEmpty maps it to a folder through PathUtil.
        /// </summary>
        [WebEditorAttribute("Telerik.Search.WebControls.IndexingServicesPicker, Telerik.Search")]
        [Category("Results")]
        public string IndexCatalogue
        {
            get
            {
                return indexCatalogue;
            }
            set
            {
                indexCatalogue = value;
            }
        }

        [DefaultValue(null)]
        [Browsable(false)]
        [TemplateContainer(typeof(SearchBox), BindingDirection.OneWay)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual ITemplate LayoutTemplate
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
                object templatePath = ViewState["layoutTemplatePath"];
                return (templatePath != null) ? (string)templatePath
                    : IndexDataProvider.DefaultProviderInstance.SearchBoxTemplate;
            }
            set
            {
                ViewState["layoutTemplatePath"] = value;
            }
        }

        #region Control methods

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

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (null != Page)
            {
                Type type = GetType();
                string queryTextId = ((Control)layoutCnt.QueryText).ClientID;
                string searchButtonId = ((Control)layoutCnt.SearchButton).ClientID;
                string resultsUrl = string.Empty;
                // resultsUrl stays empty when ResultUrl is unset. Otherwise the language service,
                // when one exists, maps ResultUrl first, and ResolveClientUrl then makes the path
                // usable from the browser.
                if (!string.IsNullOrEmpty(ResultUrl))
                {
                    IUrlService urlService = UrlServices.GetLanguageService();
                    if (null != urlService)
                    {
                        resultsUrl = ResolveClientUrl(urlService.ResolveLanguageUrl(ResultUrl));
                    }
                    else
                        resultsUrl = ResolveClientUrl(ResultUrl);
                }
                // Registered per type, so the page includes Search.js once however many boxes it
                // holds.
                Page.ClientScript.RegisterClientScriptResource(type, "Telerik.Search.Resources.Search.js");

                // The URL and the catalogue name are escaped for the script's single-quoted strings.
                string searchBoxCall = "SearchBox.Create('{0}', '{1}', '{2}', '{3}', '{4}');";
                // WordsMode goes in as its name, such as "AllWords". The client IDs are inserted
                // as they are.
                searchBoxCall = string.Format(searchBoxCall,
                    HttpUtility.JavaScriptStringEncode(resultsUrl),
                    WordsMode.ToString(),
                    HttpUtility.JavaScriptStringEncode(IndexCatalogue),
                    queryTextId,
                    searchButtonId);
                
                // Keyed by the text box's client ID, so each box on the page gets its own call; a
                // second registration with the same type and key is ignored.
                Page.ClientScript.RegisterStartupScript(type, queryTextId, searchBoxCall, true);

                // An anchor or hyperlink button gets ResultUrl as written, not the resolved
                // resultsUrl, as its link target.
                if (layoutCnt.SearchButton is HtmlAnchor)
                    ((HtmlAnchor)layoutCnt.SearchButton).HRef = ResultUrl;
                if (layoutCnt.SearchButton is HyperLink)
                    ((HyperLink)layoutCnt.SearchButton).NavigateUrl = ResultUrl;
            }
        }
        protected override void LoadControlState(object savedState)
        {
            if (savedState != null)
            {
                object[] array = (object[])savedState;
                // Reads the three fields in the order SaveControlState writes them.
                this.wordsMode = (WordsModes)array[0];
                this.searchResultsUrl = (string)array[1];
                this.indexCatalogue = (string)array[2];
            }
        }

        protected override object SaveControlState()
        {
            object[] array = new object[3];
            array[0] = this.wordsMode;
            array[1] = this.searchResultsUrl;
            array[2] = this.indexCatalogue;
            return array;
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            layoutCnt = new Container(this);
            LayoutTemplate.InstantiateIn(layoutCnt);

            // For example, "?SearchQuery=report&IndexCatalogue=Docs" fills in "report" only in a
            // box whose catalogue is exactly "Docs"; the match is case-sensitive, and it is
            // skipped when either parameter is missing.
            string lastEntry = System.Web.HttpContext.Current.Request.QueryString["SearchQuery"];

            if (!string.IsNullOrEmpty(lastEntry))
            {
                string lastIndex = System.Web.HttpContext.Current.Request.QueryString["IndexCatalogue"];                
                
                if (!string.IsNullOrEmpty(lastIndex) && lastIndex.Equals(indexCatalogue)) 
                {
                    layoutCnt.QueryText.Text = lastEntry;
                }
            }
            Controls.Add(layoutCnt);
        }

        #endregion Control methods

        #region IEmptyControl Members

        public bool IsEmpty
        {
            get
            {
                // True when either setting is empty or the index folder is missing; the folder is
                // checked on every read.
                return (string.IsNullOrEmpty(searchResultsUrl)) ||
                        (string.IsNullOrEmpty(indexCatalogue)) ||
                        (false == System.IO.Directory.Exists(PathUtil.GetIndexPhysicalPath(indexCatalogue)));
            }
        }

        public string SetEmptyControlDefaultMessage()
        {
            // The tests run in priority order, so a box with both settings empty reports
            // SearchBox_Empty, not the message for just one missing setting.
            if (string.IsNullOrEmpty(searchResultsUrl) && string.IsNullOrEmpty(indexCatalogue))
            {
                return Messages.SearchBox_Empty;

            }
            else if (string.IsNullOrEmpty(searchResultsUrl))
            {
                return Messages.SearchBox_NoResultPage;

            }
            else if (string.IsNullOrEmpty(indexCatalogue))
            {
                return Messages.SearchBox_NoIndexSelected;

            }
            else if (false == System.IO.Directory.Exists(PathUtil.GetIndexPhysicalPath(indexCatalogue)))
            {
                return Messages.SearchBox_InvalidIndex;

            }

            // Every setting is present and the index folder exists, so no message is needed.
            return string.Empty;
        }

        #endregion
    }
}
