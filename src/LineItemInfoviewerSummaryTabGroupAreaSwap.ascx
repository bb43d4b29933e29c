<%@ Control Language="C#" %>
<wx:GroupArea ID="gaSummary" runat="server" />
