/*
 * Describes the SearchBox control to the host's toolbox: the control type to place, plus the
 * display name and description, both read from the Messages resources.
 */
using System;

using Telerik.Search.Resources;
using Telerik.Web;

namespace Telerik.Search.WebControls
{
    /// <summary>
    /// Offers the SearchBox control in the host's toolbox.
    /// </summary>
    public class SearchBoxToolboxItem : IToolboxItem
    {
        public Type ControlType
        {
            get { return typeof(SearchBox); }
        }

        public string DisplayName
        {
            get { return Messages.SearchBox_DisplayName; }
        }

        public string Description
        {
            get { return Messages.SearchBox_Description; }
        }
    }
}
