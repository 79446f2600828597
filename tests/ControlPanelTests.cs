/*
 * Drives the site's admin page through the ControlPanel helper as an administrator would: listing,
 * creating, renaming, editing and deleting indexes. A row is read as plain text, so an index not
 * yet built starts with its name and two zeros. Each test uses its own index name, because the
 * classes in the "site" collection share one site. Only the first test clears every index.
 */
using System.IO;
using Xunit;

namespace Telerik.Search.Tests
{
    /// <summary>
    /// Every class in this collection gets the same Site instance, and xUnit runs them one after
    /// another.
    /// </summary>
    [Collection("site")]
    public class ControlPanelTests
    {
        private readonly Site site;

        public ControlPanelTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void ListShowsTheEmptyPanelThenEachIndexWithItsSources()
        {
            var panel = new ControlPanel(this.site);
            // Clears indexes that other tests left, so the empty-panel message can show.
            panel.DeleteAll();
            Assert.Contains("There is no search index yet", panel.Browser.Text);

            panel.Create("Garden", new[] { "Pages", "DocumentIndex" });

            Assert.DoesNotContain("There is no search index yet", panel.Browser.Text);
            Assert.Equal(new[] { "Garden" }, panel.Indexes);
            string row = panel.Row("Garden");
            Assert.StartsWith("Garden 0 0 ", row);
            Assert.Contains("Pages: All pages of the site", row);
            Assert.Contains("DocumentIndex: Index documents: False", row);
        }

        [Fact]
        public void CreateRefusesANameAlreadyUsed()
        {
            var panel = new ControlPanel(this.site);
            panel.Create("Orchard", new[] { "Pages" });
            // The same name in other case is refused and the form stays open, which is why Cancel
            // follows.
            panel.Create("ORCHARD", new[] { "Pages" });

            Assert.Contains("An index with this name already exists", panel.Browser.Text);
            panel.Browser.Click("Cancel");
            Assert.Single(panel.Indexes, "Orchard");
        }

        [Fact]
        public void EditRenamesAndChangesTheSources()
        {
            var panel = new ControlPanel(this.site);
            panel.Create("Nursery", new[] { "Pages" }, "txtDescription", "plants");

            panel.Press("Edit", "Nursery");
            Assert.Contains("value=\"Nursery\"", panel.Browser.Html);
            panel.Browser.ClickLink("DocumentIndex");
            panel.Browser.ClickLink("Remove this source");
            // The posted fields set the new name and tick the documents box of the source just
            // added.
            panel.Browser.Click("Save", 0, "txtName", "Plant nursery", "indexDocs", "on");

            Assert.DoesNotContain("Nursery", panel.Indexes);
            string row = panel.Row("Plant nursery");
            Assert.Contains("plants", row);
            Assert.Contains("DocumentIndex: Index documents: True", row);
            Assert.DoesNotContain("Pages:", row);
        }

        [Fact]
        public void EditKeepsTheSettingsOfASourceWhenAnotherIsRemoved()
        {
            var panel = new ControlPanel(this.site);
            panel.Create("Herbs", new[] { "DocumentIndex", "Pages" });

            panel.Press("Edit", "Herbs");
            // The second Remove link drops Pages and posts the ticked documents box with it, so
            // the DocumentIndex setting must survive the postback.
            panel.Browser.ClickLink("Remove this source", 1, "indexDocs", "on");
            panel.Browser.Click("Save");

            string row = panel.Row("Herbs");
            Assert.Contains("DocumentIndex: Index documents: True", row);
            Assert.DoesNotContain("Pages:", row);
        }

        [Fact]
        public void DeleteRemovesTheRecordAndTheFolder()
        {
            var panel = new ControlPanel(this.site);
            panel.Create("Compost", new[] { "Pages" });
            string folder = Path.Combine(this.site.Root, "App_Data", "Search", "Compost");
            Assert.True(Directory.Exists(folder));

            panel.Press("Delete", "Compost");

            Assert.DoesNotContain("Compost", panel.Indexes);
            Assert.False(Directory.Exists(folder));
            // The record is removed from SearchIndexes.xml too, which frees the name for the
            // Create below.
            Assert.DoesNotContain("Compost", File.ReadAllText(Path.Combine(this.site.Root, "App_Data", "SearchIndexes.xml")));

            // The name is free again.
            panel.Create("Compost", new[] { "Pages" });
            Assert.Contains("Compost", panel.Indexes);
        }
    }
}
