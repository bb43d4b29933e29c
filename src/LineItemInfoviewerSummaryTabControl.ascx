<%@ Control Language="C#" %>
<wx:TabPane ID="tpLineItemInfoviewerTabcontrol" runat="server">
  <wx:TabPage ID="tabPageSummary" FillEvent="OnClickSummaryTab" runat="server" />
</wx:TabPane>
