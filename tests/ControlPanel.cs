using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Telerik.Search.Tests
{
    /// <summary>Uses the control panel on the site's admin page as an administrator would.</summary>
    public class ControlPanel
    {
        public ControlPanel(Site site)
        {
            this.Browser = new Browser(site);
            this.Browser.Get("/Admin.aspx");
        }

        public Browser Browser { get; private set; }

        public string[] Indexes
        {
            get
            {
                return Regex.Matches(this.Browser.Html, "<td class=\"name\"><strong>([^<]*)</strong>").Cast<Match>()
                    .Select(m => System.Net.WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
            }
        }

        /// <summary>The list row of an index: name, words, pages, date and sources.</summary>
        public string Row(string name)
        {
            Match row = Regex.Matches(this.Browser.Html, "(?s)<tr class=\"index\">.*?</tr>").Cast<Match>()
                .Single(m => m.Value.Contains("<strong>" + name + "</strong>"));
            return System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(row.Value, "<[^>]+>", " "), @"\s+", " ")).Trim();
        }

        /// <summary>Presses Index, Edit or Delete in the row of an index.</summary>
        public void Press(string button, string name)
        {
            this.Browser.Click(button, System.Array.IndexOf(this.Indexes, name));
        }

        /// <summary>Creates an index with sources; fields are set before it is saved.</summary>
        public void Create(string name, string[] sources, params string[] fields)
        {
            this.Browser.Click("Add a new search index");
            foreach (string source in sources)
                this.Browser.ClickLink(source);
            this.Browser.Click("Save", 0, new[] { "txtName", name }.Concat(fields).ToArray());
        }

        public void DeleteAll()
        {
            while (this.Indexes.Length > 0)
                this.Press("Delete", this.Indexes[0]);
        }
    }
}
