/*
 * Opens the results page with the query, index name and words mode in its query string, then reads
 * the hit titles back out of the h3 links in page order. The default mode is AllWords.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Telerik.Search.Tests
{
    /// <summary>Searches through the example site's results page.</summary>
    public static class Search
    {
        /// <summary>The titles of the hits, in order.</summary>
        public static string[] Titles(Site site, string index, string query, string mode = "AllWords")
        {
            return Titles(Results(site, index, query, mode));
        }

        public static Browser Results(Site site, string index, string query, string mode = "AllWords")
        {
            var browser = new Browser(site);
            browser.Get("/Results.aspx?SearchQuery=" + Uri.EscapeDataString(query) + "&IndexCatalogue=" + Uri.EscapeDataString(index) + "&WordsMode=" + mode);
            return browser;
        }

        public static string[] Titles(Browser results)
        {
            // Only the text of an h3 link with no nested markup is taken; it is HTML-decoded and
            // trimmed.
            return Regex.Matches(results.Html, "<h3><a[^>]*>([^<]*)</a>").Cast<Match>()
                .Select(m => WebUtility.HtmlDecode(m.Groups[1].Value).Trim()).ToArray();
        }
    }
}
