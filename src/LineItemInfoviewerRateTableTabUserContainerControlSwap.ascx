<%@ Control Language="C#" %>
<wx:UserControlContainer ID="uccRateTable" runat="server" />
