<%@ Control Language="C#" %>
<%-- The control panel's list of indexes (ControlPanel's LayoutTemplate). --%>
<asp:PlaceHolder ID="emptyWindow" runat="server">
    <div class="empty">
        <p>There is no search index yet. Create one, pick what it indexes and index it, so that visitors can search the site.</p>
        <asp:LinkButton ID="createNewEmpty" runat="server" Text="Create the first index" />
    </div>
</asp:PlaceHolder>
<asp:Repeater ID="indexes" runat="server">
    <HeaderTemplate>
        <table class="indexes">
            <tr><th>Index</th><th>Indexed words</th><th>Indexed pages</th><th>Last indexed</th><th>Sources</th><th></th></tr>
    </HeaderTemplate>
    <ItemTemplate>
            <tr class="index">
                <td class="name"><strong><%# Server.HtmlEncode((string)Eval("Name")) %></strong><br /><%# Server.HtmlEncode((string)Eval("Description")) %></td>
                <td><asp:Literal ID="words" runat="server" /></td>
                <td><asp:Literal ID="pages" runat="server" /></td>
                <td><asp:Literal ID="date" runat="server" /></td>
                <td>
                    <asp:Repeater ID="clientsRepeater" runat="server">
                        <ItemTemplate>
                            <div class="source"><%# Server.HtmlEncode((string)Eval("Name")) %>: <asp:PlaceHolder ID="viewSettingsControl" runat="server" /></div>
                        </ItemTemplate>
                    </asp:Repeater>
                </td>
                <td>
                    <asp:Button ID="indexButton" runat="server" Text="Index" />
                    <asp:Button ID="editButton" runat="server" Text="Edit" />
                    <asp:Button ID="deleteButton" runat="server" Text="Delete" OnClientClick="return confirm('Do you want to delete this index?');" />
                </td>
            </tr>
    </ItemTemplate>
    <FooterTemplate>
        </table>
    </FooterTemplate>
</asp:Repeater>
<p><asp:Button ID="addServiceButton" runat="server" Text="Add a new search index" /></p>
