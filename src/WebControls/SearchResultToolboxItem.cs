/*
 * Describes the SearchResult control to the host's toolbox: the control type to place, plus the
 * display name and description, both taken from the Messages resources.
 */
using System;

using Telerik.Search.Resources;
using Telerik.Web;

namespace Telerik.Search.WebControls
{
    /// <summary>
    /// Offers the SearchResult control in the host's toolbox.
    /// </summary>
    public class SearchResultToolboxItem : IToolboxItem
    {
        public Type ControlType
        {
            get { return typeof(SearchResult); }
        }

        public string DisplayName
        {
            get { return Messages.SearchResults_DisplayName; }
        }

        public string Description
        {
            get { return Messages.SearchResults_Description; }
        }
    }
}
