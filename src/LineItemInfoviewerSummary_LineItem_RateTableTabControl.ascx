<%@ Control Language="C#" %>
<wx:TabPane ID="tpLineItemInfoviewerTabcontrol" runat="server">
  <wx:TabPage ID="tabPageSummary" FillEvent="OnClickSummaryTab" runat="server" />
  <wx:TabPage ID="tabPageLineItem" FillEvent="OnClickLineItemTab" runat="server" />
  <wx:TabPage ID="tabPageRateTable" FillEvent="OnClickRateTableTab" runat="server" />
</wx:TabPane>
