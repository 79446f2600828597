/*
 * Builds indexes from the admin panel and checks what a crawl stores, through the panel's row
 * figures and searches on the results page. Tests that change the site's files or configuration
 * restore them in a finally block, so later tests in the shared site see it as before.
 */
using System.IO;
using Xunit;

namespace Telerik.Search.Tests
{
    [Collection("site")]
    public class IndexingTests
    {
        private readonly Site site;

        public IndexingTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void IndexNowCrawlsThePagesAndReplacesWhatWasThere()
        {
            var panel = new ControlPanel(this.site);
            panel.Create("pages", new[] { "Pages" });

            // A second run must leave three pages, not six, so each run replaces the earlier
            // content.
            panel.Press("Index", "pages");
            panel.Press("Index", "pages");

            string row = panel.Row("pages");
            // The row holds the name, a word count of at least 1, then exactly three pages.
            Assert.Matches("^pages [1-9][0-9]* 3 ", row);
            Assert.Equal(new[] { "Riverside Gardens home" }, Search.Titles(this.site, "pages", "orchids"));
            Assert.Equal(new[] { "Riverside Gardens home" }, Search.Titles(this.site, "pages", "heirloom"));
            Assert.Equal(new[] { "Riverside Gardens home" }, Search.Titles(this.site, "pages", "greenhouse"));
            Assert.Equal(new[] { "About the gardeners" }, Search.Titles(this.site, "pages", "gardeners"));
            Assert.Empty(Search.Titles(this.site, "pages", "scriptword"));
            // No sync file remains after the runs, so the index lock is free.
            Assert.False(File.Exists(Path.Combine(this.site.Root, "App_Data", "Search", "pages", "syncFile.sync")));
        }

        [Fact]
        public void TheSampleDocumentsFollowTheirCheckBox()
        {
            var panel = new ControlPanel(this.site);
            // Only docs-on ticks the documents box; docs-off ends with no words and no pages.
            panel.Create("docs-on", new[] { "DocumentIndex" }, "indexDocs", "on");
            panel.Create("docs-off", new[] { "DocumentIndex" });

            panel.Press("Index", "docs-on");
            panel.Press("Index", "docs-off");

            Assert.Matches("^docs-on [1-9][0-9]* 2 ", panel.Row("docs-on"));
            Assert.Matches("^docs-off 0 0 ", panel.Row("docs-off"));
            // A document hit takes its file path on disk as its title.
            Assert.Equal(new[] { Path.Combine(this.site.Root, "MiniDictionary.docx") }, Search.Titles(this.site, "docs-on", "zucchini"));
        }

        [Fact]
        public void AProtectedPageIsIndexedOnlyWithCrawlerCredentials()
        {
            var panel = new ControlPanel(this.site);
            panel.Create("members", new[] { "Pages" });
            panel.Press("Index", "members");
            Assert.Equal(new[] { "Members corner" }, Search.Titles(this.site, "members", "compost"));

            string credentials = "<crawlerCredentials userName=\"crawler\" password=\"crawl-the-site\" />";
            // Without the credentials element the crawl loses the members page: it is not found
            // and the page count drops to two.
            this.site.EditConfig(config => config.Replace(credentials, ""));
            try
            {
                panel = new ControlPanel(this.site);
                panel.Press("Index", "members");
                Assert.Empty(Search.Titles(this.site, "members", "compost"));
                Assert.Matches("^members [1-9][0-9]* 2 ", panel.Row("members"));
            }
            finally
            {
                // Puts the element back after indexClients so later tests crawl with credentials
                // again.
                this.site.EditConfig(config => config.Replace("</indexClients>", "</indexClients>" + credentials));
            }
        }

        [Fact]
        public void AFailedDownloadIsLoggedAndSkipped()
        {
            string page = Path.Combine(this.site.Root, "About.aspx");
            // Moving the page away makes its download fail; the run logs the url and still indexes
            // the two other pages.
            File.Move(page, page + ".away");
            try
            {
                var panel = new ControlPanel(this.site);
                panel.Create("missing", new[] { "Pages" });
                panel.Press("Index", "missing");

                Assert.Matches("^missing [1-9][0-9]* 2 ", panel.Row("missing"));
                Assert.Equal(new[] { "Riverside Gardens home" }, Search.Titles(this.site, "missing", "orchids"));
                Assert.Contains("Could not index " + this.site.Url + "/About.aspx", File.ReadAllText(this.site.Log));
            }
            finally
            {
                File.Move(page + ".away", page);
            }
        }

        [Fact]
        public void ARunThatFailsReleasesTheLock()
        {
            var panel = new ControlPanel(this.site);
            panel.Create("broken", new[] { "Pages" });
            // An unclosed root element leaves the field file unreadable, so the run fails; the
            // sync file must be gone anyway.
            File.WriteAllText(Path.Combine(this.site.Root, "App_Data", "Search", "broken", "IndexFields.xml"), "<fields>");

            Assert.Throws<System.Net.WebException>(() => panel.Press("Index", "broken"));

            Assert.False(File.Exists(Path.Combine(this.site.Root, "App_Data", "Search", "broken", "syncFile.sync")));
        }
    }
}
