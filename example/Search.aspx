<%@ Page Language="C#" %>
<%@ Register TagPrefix="search" Namespace="Telerik.Search.WebControls" Assembly="Telerik.Search" %>
<script runat="server">
    // The box's properties are the ones saved on Editor.aspx; an empty box shows its message, as
    // the host shows an empty control.
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        box.ResultUrl = (string)Application["SearchBox.ResultUrl"];
        box.IndexCatalogue = (string)Application["SearchBox.IndexCatalogue"];
        emptyMessage.Text = box.IsEmpty ? Server.HtmlEncode(box.SetEmptyControlDefaultMessage()) : "";
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Search the site</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Search the site</h1>
        <search:SearchBox ID="box" runat="server" />
        <p class="empty"><asp:Literal ID="emptyMessage" runat="server" /></p>
    </form>
</body>
</html>
