// Stand-in for the host's pages source: the index client through which the content management
// system offers its pages for indexing, with its settings control and its view control. Here the
// site's pages are the nodes of its site map (web.sitemap).
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Framework.Search;

namespace Telerik.Cms.Search
{
    public class PagesIndexingClient : IIndexingServiceClient
    {
        public event EventHandler<IndexEventArgs> Index;

        public void Initialize(IDictionary<string, string> settings)
        {
        }

        /// <summary>The absolute URL of every page in the site map.</summary>
        public string[] GetUrlsToIndex()
        {
            string site = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority);
            List<string> urls = new List<string>();
            List<SiteMapNode> nodes = new List<SiteMapNode>();
            nodes.Add(SiteMap.RootNode);
            foreach (SiteMapNode node in SiteMap.RootNode.GetAllNodes())
                nodes.Add(node);
            foreach (SiteMapNode node in nodes)
            {
                if (!string.IsNullOrEmpty(node.Url))
                    urls.Add(site + node.Url);
            }
            return urls.ToArray();
        }

        public IIndexerInfo[] GetContentToIndex()
        {
            return null;
        }
    }

    /// <summary>The pages source has nothing to set.</summary>
    public class PagesSettingsControl : CompositeControl, ISettingsControl
    {
        public void InitSettings(IDictionary<string, string> settings)
        {
        }

        public IDictionary<string, string> GetSettings()
        {
            return new Dictionary<string, string>();
        }

        protected override void CreateChildControls()
        {
            this.Controls.Add(new LiteralControl("<p>All pages of the site.</p>"));
        }
    }

    public class PagesViewControl : CompositeControl, ISearchViewControl
    {
        public void InitializeSettings(IDictionary<string, string> settings)
        {
        }

        protected override void CreateChildControls()
        {
            this.Controls.Add(new LiteralControl("All pages of the site"));
        }
    }
}
