/*
 * A new search box counts as empty until both the results page and the index are set. Its default
 * message names whichever of the two is still missing.
 */
using Telerik.Search.WebControls;
using Xunit;

namespace Telerik.Search.Tests
{
    public class SearchBoxTests
    {
        [Fact]
        public void EmptyMessagesNameWhatIsMissing()
        {
            var box = new SearchBox();
            Assert.True(box.IsEmpty);
            Assert.Equal("Choose the page that shows the results and the index to search.", box.SetEmptyControlDefaultMessage());

            box.IndexCatalogue = "garden";
            Assert.True(box.IsEmpty);
            Assert.Equal("Choose the page that shows the results.", box.SetEmptyControlDefaultMessage());

            // Clearing the index again leaves only the results page set.
            box.IndexCatalogue = null;
            box.ResultUrl = "~/Results.aspx";
            Assert.True(box.IsEmpty);
            Assert.Equal("Choose the index to search.", box.SetEmptyControlDefaultMessage());
        }
    }
}
