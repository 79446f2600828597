/*
 * Renders search hits as a page control. CreateChildControls builds the layout from the template
 * at LayoutTemplatePath or from DefaultTemplate, reads the query and index from the query string,
 * passes the query through Validate, searches, and binds the hits to the layout's Repeater, whose
 * ItemDataBound handler fills each item's title link and snippet. The nested Container finds the
 * message and results controls by ID in whichever template was used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Telerik.Cms.Web.UI;
using Telerik.Search.Common;
using Telerik.Search.Configuration;
using Telerik.Search.Engine;
using Telerik.Search.Resources;

namespace Telerik.Search.WebControls
{
    /// <summary>
    /// Lists the hits for the query that a SearchBox sends in the query string (SearchQuery,
    /// IndexCatalogue and WordsMode), after the enabled searchInputValidation rules are applied.
    /// </summary>
    [ToolboxData("<{0}:SearchResult runat=\"server\"></{0}:SearchResult>")]
    [ToolboxItem(typeof(SearchResultToolboxItem))]
    public class SearchResult : CompositeControl
    {
        /// <summary>
        /// Default layout; a custom one needs "message" as an ITextControl and "results" as a
        /// Repeater whose items hold "title" as a HyperLink and "snippet" as an ITextControl.
        /// </summary>
        protected class DefaultTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                Label message = new Label();
                message.ID = "message";
                container.Controls.Add(message);

                Repeater results = new Repeater();
                results.ID = "results";
                results.ItemTemplate = new ItemTemplate();
                container.Controls.Add(results);
            }

            private class ItemTemplate : ITemplate
            {
                public void InstantiateIn(Control container)
                {
                    // The markup literals wrap each hit in a div, with a heading around the link
                    // and a paragraph around the snippet.
                    container.Controls.Add(new LiteralControl("<div class=\"result\"><h3>"));
                    HyperLink title = new HyperLink();
                    title.ID = "title";
                    container.Controls.Add(title);
                    container.Controls.Add(new LiteralControl("</h3><p>"));
                    Literal snippet = new Literal();
                    snippet.ID = "snippet";
                    container.Controls.Add(snippet);
                    container.Controls.Add(new LiteralControl("</p></div>"));
                }
            }
        }

        protected class Container : GenericContainer<SearchResult>
        {
            private ITextControl message;
            private Repeater results;

            public Container(SearchResult owner)
                : base(owner)
            {
            }

            public ITextControl Message
            {
                get
                {
                    // Found once and cached; a control named "message" that is not an ITextControl
                    // gives null here.
                    if (null == message)
                        message = FindRequiredControl<Control>("message") as ITextControl;
                    return message;
                }
            }

            public Repeater Results
            {
                get
                {
                    if (null == results)
                        results = FindRequiredControl<Repeater>("results");
                    return results;
                }
            }
        }

        protected ITemplate layoutTemplate;
        protected Container layoutCnt;

        [DefaultValue(null)]
        [Browsable(false)]
        [TemplateContainer(typeof(SearchResult), BindingDirection.OneWay)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual ITemplate LayoutTemplate
        {
            get
            {
                if (null == layoutTemplate)
                {
                    // Resolved once and cached in the field, not in view state, so each new
                    // control instance looks it up again.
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
                // A path set on the control wins; otherwise the default data provider's
                // SearchResultTemplate setting is used.
                return (templatePath != null) ? (string)templatePath
                    : IndexDataProvider.DefaultProviderInstance.SearchResultTemplate;
            }
            set
            {
                ViewState["layoutTemplatePath"] = value;
            }
        }

        #region Control methods

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // Rendering no begin or end tag leaves out the wrapper element a WebControl would
            // emit, so only the template's own markup reaches the page.
            return;
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            return;
        }

        protected override void CreateChildControls()
        {
            // Clearing first keeps a second call from adding a second layout; the template is
            // placed before the query is read so the message control exists even when nothing is
            // searched.
            Controls.Clear();
            layoutCnt = new Container(this);
            LayoutTemplate.InstantiateIn(layoutCnt);
            Controls.Add(layoutCnt);

            HttpRequest request = HttpContext.Current.Request;
            string query = request.QueryString["SearchQuery"];
            string index = request.QueryString["IndexCatalogue"];
            // Without both a query and an index the layout renders with no message and no hits.
            if (string.IsNullOrEmpty(query) || string.IsNullOrEmpty(index))
                return;

            // Validation runs before the index check and the search, so the search and the shown
            // message both use the rewritten query.
            query = Validate(query);

            if (!Directory.Exists(PathUtil.GetIndexPhysicalPath(index)))
            {
                layoutCnt.Message.Text = Messages.SearchResult_InvalidIndex;
                return;
            }

            int total;
            IList<ResultItem> items = SearchManager.Search(query, index, 0, 0, request.QueryString["WordsMode"], out total);
            // The message includes the user's query text, so it is HTML-encoded before it goes
            // into the label.
            layoutCnt.Message.Text = HttpUtility.HtmlEncode(string.Format(Messages.FoundResultTextFormat, total, query));
            // The handler is attached before DataBind, which raises ItemDataBound once per hit.
            layoutCnt.Results.ItemDataBound += Results_ItemDataBound;
            layoutCnt.Results.DataSource = items;
            layoutCnt.Results.DataBind();
        }

        /// <summary>
        /// Each enabled rule replaces what its pattern matches with its replacement string, and
        /// its alert, if it has one, is shown when it matched.
        /// </summary>
        private string Validate(string query)
        {
            // Rules run in configuration order, each on the output of the one before; an Enabled
            // value that does not parse as a boolean counts as disabled.
            foreach (SearchValidationElement rule in ConfigHelper.Handler.SearchInputValidation)
            {
                bool enabled;
                if (!bool.TryParse(rule.Enabled, out enabled) || !enabled)
                    continue;

                // Example: a pattern of [<>] with an empty replacement turns "a<b>" into "ab".
                Regex pattern = new Regex(rule.MatchPattern);
                if (pattern.IsMatch(query))
                {
                    query = pattern.Replace(query, rule.ReplacementString);
                    // The pattern doubles as the script key, so a rule's alert is registered once
                    // per page; the text is JavaScript-encoded because it sits inside a quoted
                    // string, and without a Page the replacement still applies but no alert is
                    // shown.
                    if (!string.IsNullOrEmpty(rule.MatchAlert) && null != Page)
                        Page.ClientScript.RegisterStartupScript(GetType(), rule.MatchPattern,
                            "alert('" + HttpUtility.JavaScriptStringEncode(rule.MatchAlert) + "');", true);
                }
            }
            return query;
        }

        private void Results_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            ResultItem item = (ResultItem)e.Item.DataItem;
            HyperLink title = (HyperLink)e.Item.FindControl("title");
            // A hit without a title shows its URL instead; HyperLink does not encode its text, so
            // it is encoded here.
            title.Text = HttpUtility.HtmlEncode(string.IsNullOrEmpty(item.Title) ? item.Url : item.Title);
            title.NavigateUrl = item.Url;
            ((ITextControl)e.Item.FindControl("snippet")).Text = item.Snippet;
        }

        #endregion Control methods
    }
}
