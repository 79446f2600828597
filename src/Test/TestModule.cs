/*
 * Registers a web module named "DocumentIndex" that offers no toolbox controls. It supplies one
 * indexing client, a DocsIndexingClient, to code that queries modules implementing
 * IIndexingSupportModule, such as the admin control panel's clients repeater.
 */
using System.Collections.Generic;
using Telerik.Framework;
using Telerik.Framework.Web;
using Telerik.Web;
using Telerik.Utilities;
using Telerik.Personalization;
using Telerik.Framework.Search;

namespace Telerik.Search.Test
{
    class TestModule : WebModule, IIndexingSupportModule
    {
        #region Public Properties

        public override IList<Telerik.Web.IToolboxItem> Controls
        {
            get { return new List<Telerik.Web.IToolboxItem>(); }
        }

        public override string Description
        {
            get { return "DocumentIndex"; }
        }

        public override string Name
        {
            get { return "DocumentIndex"; }
        }

        public override string Title
        {
            get { return "DocumentIndex"; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Get the index Service clients for current service
        /// </summary>
        public IServiceClientInfo[] GetSeviceClients()
        {
            // A new one-element array and a new client are created on every call.
            IServiceClientInfo[] list = new IServiceClientInfo[1];
            list[0] = new DocsIndexingClient();
            return list;
        }        
        #endregion
    }

}
