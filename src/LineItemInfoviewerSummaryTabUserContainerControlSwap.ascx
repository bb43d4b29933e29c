<%@ Control Language="C#" %>
<wx:UserControlContainer ID="uccSummary" runat="server" />
