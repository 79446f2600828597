<%@ Page Language="C#" %>
<script runat="server">
    // The host's administration page for the search module: its title, description, toolbox
    // items and control panel.
    Telerik.Web.WebModule module;
    Telerik.Web.ControlPanelBase panel;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        module = (Telerik.Web.WebModule)Telerik.Framework.ModuleManager.WebModules["Search"];
        panel = (Telerik.Web.ControlPanelBase)module.CreateControlPanel(this);
        panel.ID = "searchPanel";
        panelHolder.Controls.Add(panel);
        toolbox.DataSource = module.Controls;
        toolbox.DataBind();
    }

    protected override void OnPreRenderComplete(EventArgs e)
    {
        base.OnPreRenderComplete(e);
        panelTitle.Text = Server.HtmlEncode(panel.Title);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Administration: <%= Server.HtmlEncode(module.Title) %></title>
</head>
<body>
    <form id="form1" runat="server">
        <h1 id="moduleTitle"><%= Server.HtmlEncode(module.Title) %></h1>
        <p id="moduleDescription"><%= Server.HtmlEncode(module.Description) %></p>
        <asp:Repeater ID="toolbox" runat="server">
            <HeaderTemplate><ul class="toolbox"></HeaderTemplate>
            <ItemTemplate><li><strong><%# Server.HtmlEncode((string)Eval("DisplayName")) %></strong>: <%# Server.HtmlEncode((string)Eval("Description")) %></li></ItemTemplate>
            <FooterTemplate></ul></FooterTemplate>
        </asp:Repeater>
        <h2 id="panelTitle"><asp:Literal ID="panelTitle" runat="server" /></h2>
        <asp:PlaceHolder ID="panelHolder" runat="server" />
    </form>
</body>
</html>
