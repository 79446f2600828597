/*
 * Composite control that only stores a control panel's ID through ControlPanelID and builds no
 * child controls of its own.
 */
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Telerik.Search.WebControls.Admin
{
    internal class CommandPanel : CompositeControl, IControlPanelCommand
    {
        private string panelId;
        #region Public Properties

        public string ControlPanelID
        {
            get { return this.panelId; }
            set { this.panelId = value; }
        }

        #endregion

        #region Control Methods

        protected override void CreateChildControls()
        {

        }

        #endregion
    }
}
