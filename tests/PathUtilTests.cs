/*
 * Index names map to a folder under App_Data/Search: each run of spaces, and each dot or slash,
 * becomes one hyphen, and an empty or null name uses Default.
 */
using Telerik.Search.Common;
using Xunit;

namespace Telerik.Search.Tests
{
    public class PathUtilTests
    {
        [Fact]
        public void NamesMapToOneFolderEach()
        {
            Assert.Equal("~/App_Data/Search/my-site/Index", PathUtil.GetIndexVirtualPath("my site"));
            Assert.Equal("~/App_Data/Search/my-site/Index", PathUtil.GetIndexVirtualPath("my  site"));
            Assert.Equal("~/App_Data/Search/a-b-c/Index", PathUtil.GetIndexVirtualPath("a.b/c"));
            Assert.Equal("~/App_Data/Search/Default/Index", PathUtil.GetIndexVirtualPath(""));
            Assert.Equal("~/App_Data/Search/Default/Index", PathUtil.GetIndexVirtualPath(null));
        }
    }
}
