<%@ Page Language="C#" %>
<script runat="server">
    // The host's property editor for a SearchBox: the results page, and the index picked with
    // the box's IndexingServicesPicker editor. The values are kept for Search.aspx.
    Telerik.Search.WebControls.SearchBox box = new Telerik.Search.WebControls.SearchBox();
    Telerik.Search.WebControls.IndexingServicesPicker picker = new Telerik.Search.WebControls.IndexingServicesPicker();

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        box.ResultUrl = (string)Application["SearchBox.ResultUrl"];
        box.IndexCatalogue = (string)Application["SearchBox.IndexCatalogue"];
        picker.ID = "picker";
        picker.TypeContainer = box;
        pickerHolder.Controls.Add(picker);
        if (!IsPostBack)
        {
            resultUrl.Text = box.ResultUrl;
            picker.Value = box.IndexCatalogue;
        }
    }

    protected void Save_Click(object sender, EventArgs e)
    {
        Application["SearchBox.ResultUrl"] = resultUrl.Text;
        Application["SearchBox.IndexCatalogue"] = picker.Value;
        saved.Text = "Saved: the box searches " + Server.HtmlEncode(picker.Value) + ".";
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Edit the search box</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Edit the search box</h1>
        <p><label>Results page <asp:TextBox ID="resultUrl" runat="server" /></label></p>
        <p>The index to search:</p>
        <asp:PlaceHolder ID="pickerHolder" runat="server" />
        <p><asp:Button ID="save" runat="server" Text="Save" OnClick="Save_Click" /></p>
        <p class="saved"><asp:Literal ID="saved" runat="server" /></p>
    </form>
</body>
</html>
