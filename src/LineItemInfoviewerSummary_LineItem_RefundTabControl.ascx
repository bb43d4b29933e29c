<%@ Control Language="C#" Inherits="Welririx.Billing.LineItemInfoviewerSummary_LineItem_RefundTabControl" %>
<wx:TabPane ID="tpRefundInfoviewerTabcontrol" runat="server">
  <wx:TabPage ID="tabPageSummary" FillEvent="OnClickSummaryTab" runat="server" />
  <wx:TabPage ID="tabPageLineItem" FillEvent="OnClickLineItemTab" runat="server" />
</wx:TabPane>
<wx:GroupArea ID="gaRefund" runat="server" />
