<%@ Page Language="C#" Inherits="Welririx.UI.Web.AppletPage" %>
<html>
<head><title>Line Item Info Viewer</title></head>
<body>
<wx:UserControlContainer ID="uccCommonGroupArea" runat="server" />
<wx:UserControlContainer ID="uccTabControl" runat="server" />
</body>
</html>
