<%@ Control Language="C#" %>
<wx:GroupArea ID="gaLineItem" runat="server" />
