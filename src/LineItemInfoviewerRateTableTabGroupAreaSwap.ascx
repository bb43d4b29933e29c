<%@ Control Language="C#" %>
<wx:GroupArea ID="gaRateTable" runat="server" />
