<%@ Control Language="C#" %>
<wx:GroupArea ID="gaLineItemInformation" runat="server" />
