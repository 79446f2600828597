namespace Telerik.Search.WebControls.Admin
{
    /// <summary>
    /// A command panel shown beside a control panel, which it names by ID.
    /// </summary>
    public interface IControlPanelCommand
    {
        string ControlPanelID { get; set; }
    }
}
