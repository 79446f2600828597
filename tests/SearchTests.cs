/*
 * Tests the search box and results page against the meadow index, which the constructor creates
 * and crawls only when the panel does not list it. Edit saves the box's results page and index on
 * Editor.aspx. Submit loads Search.aspx, downloads the box's client script and runs it under node
 * with a driver script that prints where the box would navigate. EmptyMessage reads the box's
 * empty message from the same page.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Telerik.Search.Tests
{
    [Collection("site")]
    public class SearchTests
    {
        private readonly Site site;

        public SearchTests(Site site)
        {
            this.site = site;
            var panel = new ControlPanel(site);
            // If another test has deleted every index, the next construction builds meadow again.
            if (Array.IndexOf(panel.Indexes, "meadow") < 0)
            {
                panel.Create("meadow", new[] { "Pages" });
                panel.Press("Index", "meadow");
            }
        }

        /// <summary>Saves the search box's properties on the editor page.</summary>
        private Browser Edit(string resultUrl, string index)
        {
            var editor = new Browser(this.site);
            editor.Get("/Editor.aspx");
            editor.Click("Save", 0, "resultUrl", resultUrl, "rblServices", index);
            return editor;
        }

        /// <summary>Types the query into the search page's box and presses the button or Enter.</summary>
        private string Submit(string query, string action)
        {
            var page = new Browser(this.site);
            page.Get("/Search.aspx");
            string script = Path.GetTempFileName();
            var download = new Browser(this.site);
            // The src attribute is HTML-encoded in the page, so it is decoded before the request.
            download.Get(WebUtility.HtmlDecode(Regex.Match(page.Html, "<script src=\"([^\"]*WebResource.axd[^\"]*)\"").Groups[1].Value));
            File.WriteAllText(script, download.Html);

            var node = new ProcessStartInfo("node") { UseShellExecute = false, RedirectStandardOutput = true };
            // The driver script from the test output folder gets the downloaded script, the
            // SearchBox.Create call copied from the page, the query and the action. It then prints
            // the resulting location.
            node.Arguments = string.Join(" ", Quote(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SearchBoxScript.js")), Quote(script),
                Quote(Regex.Match(page.Html, @"SearchBox\.Create\([^)]*\);").Value), Quote(query), action);
            using (Process process = Process.Start(node))
            {
                // Reading the output to its end before WaitForExit keeps a full pipe from stalling
                // the child process.
                string location = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                return location;
            }
        }

        private static string Quote(string argument)
        {
            // Backslashes are escaped before quotes so the added backslashes are not doubled: a"b
            // becomes "a\"b".
            return "\"" + argument.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        [Fact]
        public void TheSearchBoxOpensTheResultsPageWithTheQuery()
        {
            this.Edit("~/Results.aspx", "meadow");

            string location = this.Submit("rare orchids", "click");
            // The location is relative, with the space as %20, and Enter must give the same one.
            Assert.Equal("Results.aspx?IndexCatalogue=meadow&SearchQuery=rare%20orchids&WordsMode=AllWords", location);
            Assert.Equal(location, this.Submit("rare orchids", "enter"));
            // A blank query navigates nowhere, and the driver then prints "(stayed)".
            Assert.Equal("(stayed)", this.Submit("  ", "click"));

            var results = new Browser(this.site);
            results.Get("/" + location);
            Assert.Equal(new[] { "Riverside Gardens home" }, Search.Titles(results));
            Assert.Contains("value=\"rare orchids\"", results.Html);
        }

        [Fact]
        public void ResultsListTitleLinkSnippetAndCountInEitherWordsMode()
        {
            // AnyWord finds the page with orchids alone; AllWords, below, needs both words and
            // finds nothing.
            Browser any = Search.Results(this.site, "meadow", "orchids zeppelin", "AnyWord");
            Assert.Equal(new[] { "Riverside Gardens home" }, Search.Titles(any));
            Assert.Contains("1 results found for &quot;orchids zeppelin&quot;", any.Html);
            Assert.Contains("href=\"" + this.site.Url + "/Default.aspx\"", any.Html);
            Assert.Matches("rare <B>orchids</B> all year", any.Html);

            Browser all = Search.Results(this.site, "meadow", "orchids zeppelin", "AllWords");
            Assert.Empty(Search.Titles(all));
            Assert.Contains("0 results found", all.Html);
        }

        [Fact]
        public void AnIndexWithoutAFolderIsReported()
        {
            Browser results = Search.Results(this.site, "nowhere", "orchids");
            Assert.Contains("The index you search does not exist.", results.Text);
            Assert.Empty(Search.Titles(results));
        }

        [Fact]
        public void AnEnabledValidationRuleChangesTheQueryAndAlerts()
        {
            // The site's validation rule strips the wildcards, so the search runs for "orchids"
            // and the page alerts the rule's message.
            Browser results = Search.Results(this.site, "meadow", "orch?ids*");
            Assert.Contains("1 results found for \"orchids\"", results.Text);
            Assert.Contains("alert('Wildcards are not allowed in a search.');", results.Html);
        }

        [Fact]
        public void TheBoxShowsTheLastQueryOnlyForItsOwnIndex()
        {
            this.Edit("~/Results.aspx", "meadow");
            Assert.Contains("value=\"honey\"", Search.Results(this.site, "meadow", "honey").Html);
            // The last query returns to the box only when the results page searched the index the
            // box is set to.
            Assert.DoesNotContain("value=\"honey\"", Search.Results(this.site, "nowhere", "honey").Html);
        }

        [Fact]
        public void AnEmptyBoxSaysWhatIsMissing()
        {
            this.Edit("", "meadow");
            Assert.Contains("Choose the page that shows the results.", this.EmptyMessage());

            var panel = new ControlPanel(this.site);
            panel.Create("fresh", new[] { "Pages" });
            this.Edit("~/Results.aspx", "fresh");
            // With its folder gone the index is still listed, and the box reports it as not
            // existing yet.
            Directory.Delete(Path.Combine(this.site.Root, "App_Data", "Search", "fresh"), true);
            Assert.Contains("The chosen index does not exist yet.", this.EmptyMessage());

            this.Edit("~/Results.aspx", "meadow");
            Assert.Equal("", this.EmptyMessage());
        }

        private string EmptyMessage()
        {
            var page = new Browser(this.site);
            page.Get("/Search.aspx");
            // Without the paragraph the group value is "", so an empty result means no message.
            return Regex.Match(page.Html, "<p class=\"empty\">(.*?)</p>").Groups[1].Value;
        }

        [Fact]
        public void ThePickerSetsTheIndexThatTheBoxSearches()
        {
            var panel = new ControlPanel(this.site);
            panel.Create("grove", new[] { "Pages" });

            Browser editor = this.Edit("~/Results.aspx", "grove");
            Assert.Contains("the box searches grove", editor.Text);
            editor.Get("/Editor.aspx");
            Assert.Matches("value=\"grove\" checked=\"checked\"", editor.Html);
            Assert.DoesNotMatch("value=\"meadow\" checked", editor.Html);

            var page = new Browser(this.site);
            page.Get("/Search.aspx");
            // The client call carries the results page without "~/", the words mode and the chosen
            // index.
            Assert.Contains("SearchBox.Create('Results.aspx', 'AllWords', 'grove',", page.Html);
        }
    }
}
