/*
 * Drives the module's API over HTTP through Api.aspx, a caller page copied into the site, and
 * reads the plain-text reply line by line. Urls turns page names into escaped absolute url
 * parameters, and Notes turns "path|text|id" strings into parameters. Found runs a search and
 * drops the first reply line, which holds the total. Each test writes to its own index name, so
 * tests sharing the site do not see each other's documents.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Telerik.Search.Tests
{
    /// <summary>The module's API, called from a caller page in the site as another module would.</summary>
    [Collection("site")]
    public class ApiTests
    {
        /// <summary>
        /// Fixed ids let deleteIds and the DeleteIndex event name a note added earlier.
        /// </summary>
        private const string One = "11111111-1111-1111-1111-111111111111";
        private const string Two = "22222222-2222-2222-2222-222222222222";
        private readonly Site site;

        public ApiTests(Site site)
        {
            this.site = site;
            // Overwrites any earlier copy, so the site serves the caller pages from the test
            // output folder.
            foreach (string page in new[] { "Api.aspx", "Panels.aspx" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Site", page), Path.Combine(site.Root, page), true);
        }

        private string[] Call(string query)
        {
            var browser = new Browser(this.site);
            return browser.Get("/Api.aspx?" + query).Trim().Split('\n');
        }

        private string Urls(params string[] pages)
        {
            return string.Concat(pages.Select(p => "&url=" + Uri.EscapeDataString(this.site.Url + "/" + p)));
        }

        private static string Notes(params string[] notes)
        {
            // For example "~/a.aspx|seedling a|<id>" gives
            // &path=~%2Fa.aspx&text=seedling%20a&id=<id>; the id is passed as it stands.
            return string.Concat(notes.Select(n => n.Split('|')).Select(n =>
                "&path=" + Uri.EscapeDataString(n[0]) + "&text=" + Uri.EscapeDataString(n[1]) + "&id=" + n[2]));
        }

        private string[] Found(string index, string query)
        {
            return this.Call("do=search&index=" + index + "&q=" + Uri.EscapeDataString(query)).Skip(1).ToArray();
        }

        [Fact]
        public void StartIndexingTakesUrlsAndContentWithACulture()
        {
            Assert.Equal("words", this.Call("do=urls&index=callers&append=false" + this.Urls("Default.aspx", "About.aspx"))[0].Split(' ')[0]);
            // Statistics come back as "words N pages M", so index 1 is the word count and index 3
            // the page count. The first note's path carries the culture prefix "{en}".
            string[] statistics = this.Call("do=content&index=callers" + Notes("{en}~/notes/one.aspx|seedling one|" + One, "~/notes/two.aspx|seedling two|" + Two))[0].Split(' ');

            Assert.Equal("4", statistics[3]);
            Assert.True(int.Parse(statistics[1]) > 0);
            // Notes are found under their virtual path with the "~" and the culture prefix gone,
            // while crawled pages come back as full urls.
            Assert.Equal(new[] { "/notes/one.aspx", "/notes/two.aspx" }, this.Found("callers", "seedling").OrderBy(u => u));
            Assert.Equal(new[] { this.site.Url + "/Default.aspx" }, this.Found("callers", "orchids"));
        }

        [Fact]
        public void ARunThatFailsKeepsWhatItIndexedAndLaterRunsAreSaved()
        {
            // The second note's empty path makes the page answer with an error, which the client
            // raises as a WebException.
            Assert.Throws<System.Net.WebException>(() => this.Call("do=content&index=failing" + Notes("~/f1.aspx|seedling one|" + One, "|seedling two|" + Two)));
            this.Call("do=content&index=failing" + Notes("~/f3.aspx|seedling three|" + Guid.NewGuid()));
            Assert.Equal(new[] { "/f1.aspx", "/f3.aspx" }, this.Found("failing", "seedling").OrderBy(u => u));
        }

        [Fact]
        public void AServiceWhoseClientHasNoUrlsIndexesNothing()
        {
            Assert.Equal("words 0 pages 0", this.Call("do=service&index=quiet")[0]);
        }

        [Fact]
        public void IndexingWaitsForALockThatAnotherApplicationHolds()
        {
            this.Call("do=content&index=held" + Notes("~/h1.aspx|seedling one|" + One));
            // By the test name, hold indexes while another application holds the index lock; the
            // call must wait and then save h2 next to h1.
            this.Call("do=hold&index=held" + Notes("~/h2.aspx|seedling two|" + Two));
            Assert.Equal(new[] { "/h1.aspx", "/h2.aspx" }, this.Found("held", "seedling").OrderBy(u => u));
        }

        [Fact]
        public void DeleteDocumentsByUrlsAndByIds()
        {
            this.Call("do=urls&index=deletions&append=false" + this.Urls("Default.aspx", "About.aspx"));
            this.Call("do=content&index=deletions" + Notes("~/a.aspx|seedling a|" + One, "~/b.aspx|seedling b|" + Two));

            // Deleting Default.aspx by url and the a.aspx note by id leaves 4 - 2 = 2 pages,
            // checked below; About.aspx and b.aspx remain.
            this.Call("do=deleteUrls&index=deletions" + this.Urls("Default.aspx"));
            string[] statistics = this.Call("do=deleteIds&index=deletions&id=" + One)[0].Split(' ');

            Assert.Empty(this.Found("deletions", "orchids"));
            Assert.Equal(new[] { "/b.aspx" }, this.Found("deletions", "seedling"));
            Assert.Equal(new[] { this.site.Url + "/About.aspx" }, this.Found("deletions", "beekeepers"));
            Assert.Equal("2", statistics[3]);
        }

        [Fact]
        public void AddedFieldsJoinTheFieldDocumentAndTheNextCrawlFillsThem()
        {
            this.Call("do=fields&index=fielded&name=heading&tag=h1&weight=1");

            string document = File.ReadAllText(Path.Combine(this.site.Root, "App_Data", "Search", "fielded", "IndexFields.xml"));
            foreach (string field in new[] { "title", "description", "keywords", "heading" })
                Assert.Contains("name=\"" + field + "\"", document);

            this.Call("do=urls&index=fielded&append=false" + this.Urls("Default.aspx"));
            // escape=false passes the field syntax through; the h1 word is found in heading but
            // not in content.
            Assert.Equal("total 1", this.Call("do=search&index=fielded&escape=false&q=heading:welcome")[0]);
            Assert.Equal("total 0", this.Call("do=search&index=fielded&escape=false&q=content:welcome")[0]);
        }

        [Fact]
        public void AFieldStillOpenWhenThePageEndsKeepsItsText()
        {
            // Panels.aspx ends with a div still open, and its text must still reach the panel
            // field.
            this.Call("do=fields&index=panels&name=panel&tag=div&weight=1");
            this.Call("do=urls&index=panels&append=false" + this.Urls("Panels.aspx"));
            Assert.Equal("total 1", this.Call("do=search&index=panels&escape=false&q=panel:basil")[0]);
        }

        [Fact]
        public void AClientsIndexEventAddsAndDeletes()
        {
            // One Update event carries a url to crawl and a note; each is then removed by its own
            // command, the url by url and the note by id.
            this.Call("do=event&index=events&command=Update" + this.Urls("Default.aspx") + Notes("~/c.aspx|seedling c|" + One));
            Assert.Equal(new[] { this.site.Url + "/Default.aspx" }, this.Found("events", "orchids"));
            Assert.Equal(new[] { "/c.aspx" }, this.Found("events", "seedling"));

            this.Call("do=event&index=events&command=DeleteIndexByUrls" + this.Urls("Default.aspx"));
            Assert.Empty(this.Found("events", "orchids"));

            this.Call("do=event&index=events&command=DeleteIndex&id=" + One);
            Assert.Empty(this.Found("events", "seedling"));
        }

        [Fact]
        public void SearchPagesThroughTheHits()
        {
            this.Call("do=content&index=paging&append=false" + Notes(Enumerable.Range(1, 5)
                .Select(i => "~/" + i + ".aspx|seedling " + i + "|" + Guid.NewGuid()).ToArray()));

            // start counts from zero: start=1 with max=2 gives two of five hits, start=4 gives the
            // last one, and max=0 gives all five; the first line keeps the full total.
            string[] page = this.Call("do=search&index=paging&q=seedling&start=1&max=2");
            Assert.Equal("total 5", page[0]);
            Assert.Equal(2, page.Length - 1);
            Assert.Single(this.Call("do=search&index=paging&q=seedling&start=4&max=2").Skip(1));
            Assert.Equal(5, this.Call("do=search&index=paging&q=seedling&start=0&max=0").Length - 1);
        }

        [Fact]
        public void ConcurrentFirstSearchesOfAnIndexAllAnswer()
        {
            this.Call("do=content&index=crowd" + Notes("~/c1.aspx|seedling one|" + One));
            string[] totals = Enumerable.Range(0, 8).AsParallel().WithDegreeOfParallelism(8)
                .Select(i => this.Call("do=search&index=crowd&q=seedling")[0]).ToArray();
            Assert.All(totals, total => Assert.Equal("total 1", total));
        }
    }
}
