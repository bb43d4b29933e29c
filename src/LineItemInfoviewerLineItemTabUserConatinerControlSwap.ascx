<%@ Control Language="C#" %>
<wx:UserControlContainer ID="uccLineItem" runat="server" />
