<%@ Control Language="C#" %>
<%@ Register TagPrefix="search" Namespace="Telerik.Search.WebControls.Admin" Assembly="Telerik.Search" %>
<%-- The control panel's form that creates or edits an index (ControlPanel's EditInsertTemplate). --%>
<p><asp:LinkButton ID="backButton" runat="server" Text="&laquo; Back to the indexes" /></p>
<fieldset>
    <legend>Name the index and describe it</legend>
    <p><label>Name <asp:TextBox ID="txtName" runat="server" /></label></p>
    <p><label>Description <asp:TextBox ID="txtDescription" runat="server" /></label></p>
</fieldset>
<fieldset>
    <search:ServiceClients ID="sources" runat="server" />
</fieldset>
<p>
    <asp:Button ID="saveButton" runat="server" Text="Save" />
    <asp:Button ID="cancelButton" runat="server" Text="Cancel" />
</p>
