using System.Collections.Generic;
using System.Web.UI;
using Telerik.Search;
using Telerik.Search.Resources;
using Telerik.Search.WebControls;
using Telerik.Search.WebControls.Admin;
using Telerik.Web;

namespace Telerik.Search
{
    /// <summary>
    /// Provides functionality for handling the full-text indexing and searching.
    /// </summary>
    public class SearchModule : WebModule
    {
        /// <summary>
        /// Gets the name of the module.
        /// </summary>
        public const string ModuleName = "Search";
       

        /// <summary>
        /// Gets the name of the module.
        /// </summary>
        /// <value>The name of the module.</value>
        public override string Name
        {
            get
            {
                // The module's name always comes from the ModuleName constant, so code can refer
                // to the module by that constant without an instance.
                return SearchModule.ModuleName;
            }
        }

        /// <summary>
        /// Gets the title of the module.
        /// </summary>
        /// <value>The title of the module.</value>
        public override string Title
        {
            get
            {
                return Messages.ModuleTitle;
            }
        }

        /// <summary>
        /// Gets the description of the module.
        /// </summary>
        /// <value>The description of the module.</value>
        public override string Description
        {
            get
            {
                return Messages.ModuleDescription;
            }
        }

        /// <summary>
        /// Gets the control types that are used by the module, e.g. Blog, News, Events.
        /// </summary>
        /// <value>The control types that are used by the module, e.g. Blog, News, Events.</value>
        public override IList<IToolboxItem> Controls
        {
            get
            {
                // A new list is built on every read, so a caller that adds or removes items
                // changes only its own copy and never the module's toolbox.
                var result = new List<IToolboxItem>();

                result.Add(new SearchBoxToolboxItem());
                result.Add(new SearchResultToolboxItem());

                return result;
            }
        }

        /// <summary>
        /// Creates the control panel for this module.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public override Control CreateControlPanel(TemplateControl parent)
        {
            // The parent argument is not used, and every call returns a new ControlPanel.
            return new ControlPanel();
        }
    }
}
