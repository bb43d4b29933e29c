<%@ Control Language="C#" Inherits="Welririx.Billing.LineItemInfoviewerSummary_LineItem_PenaltyTableTabControl" %>
<wx:TabPane ID="tpPenaltyInfoviewerTabcontrol" runat="server">
  <wx:TabPage ID="tabPageSummary" FillEvent="OnClickSummaryTab" runat="server" />
  <wx:TabPage ID="tabPageLineItem" FillEvent="OnClickLineItemTab" runat="server" />
  <wx:TabPage ID="tabPagePenaltyTable" FillEvent="OnClickPenaltyTableTab" runat="server" />
</wx:TabPane>
<wx:GroupArea ID="gaPenalty" runat="server" />
