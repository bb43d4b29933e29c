<%@ Control Language="C#" %>
<wx:UserControlContainer ID="uccCalculation" runat="server" />
