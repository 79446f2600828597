<%@ Control Language="C#" %>
<%-- SearchViewControl's template: what the sample documents source is set to. --%>
Index documents: <asp:Literal ID="indexDocs" runat="server" />
