/*
 * Checks that the indexing API refuses bad input before doing any work. StartIndexing names the
 * missing argument in its ArgumentNullException. Building an IndexingService from a service whose
 * client name has no registered source throws ArgumentException with a fixed message.
 */
using System;
using System.Collections.Generic;
using Telerik.Framework.Search;
using Telerik.Search.Engine;
using Xunit;

namespace Telerik.Search.Tests
{
    public class ApiErrorTests
    {
        [Fact]
        public void MissingArgumentsAndUnknownClientsAreRefused()
        {
            // An empty provider name is refused just as null is on the next line.
            Assert.Equal("provider", Assert.Throws<ArgumentNullException>(() => IndexingManager.StartIndexing("", new string[0], true)).ParamName);
            Assert.Equal("provider", Assert.Throws<ArgumentNullException>(() => IndexingManager.StartIndexing(null, new LinkedList<IIndexerInfo>(), true)).ParamName);
            Assert.Equal("urls", Assert.Throws<ArgumentNullException>(() => IndexingManager.StartIndexing("site", (string[])null, true)).ParamName);

            var service = new IndexingServiceInfo { Name = "site" };
            service.ServiceClients.Add(new ServiceClientInfo { Name = "NoSuchClient" });
            var error = Assert.Throws<ArgumentException>(() => new IndexingService(service));
            Assert.Equal("No index source is registered under this name.", error.Message);
        }
    }
}
