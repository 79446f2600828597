<%@ Page Language="C#" %>
<%@ Register TagPrefix="search" Namespace="Telerik.Search.WebControls" Assembly="Telerik.Search" %>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        box.ResultUrl = "~/Results.aspx";
        box.IndexCatalogue = (string)Application["SearchBox.IndexCatalogue"];
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Search results</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Search results</h1>
        <search:SearchBox ID="box" runat="server" WordsMode="AnyWord" />
        <search:SearchResult ID="results" runat="server" />
    </form>
</body>
</html>
