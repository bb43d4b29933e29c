<%@ Control Language="C#" %>
<wx:Grid ID="grdPayments" runat="server"><wx:GridColumn ID="gcPayKey" runat="server" /><wx:GridColumn ID="gcPaymentDate" runat="server" /><wx:GridColumn ID="gcBatchNumber" runat="server" /><wx:GridColumn ID="gcTraceNumber" runat="server" /><wx:GridColumn ID="gcAmount" runat="server" /><wx:GridColumn ID="gcAppliedAmount" runat="server" /></wx:Grid>
