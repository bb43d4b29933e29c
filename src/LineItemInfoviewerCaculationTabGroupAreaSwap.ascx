<%@ Control Language="C#" %>
<wx:GroupArea ID="gaCalculation" runat="server" />
