<%@ Control Language="C#" %>
<wx:Grid ID="grdDepositCharge" runat="server" Title="DEPOSIT CHARGES" Component="DepositChargeCollection"><wx:GridColumn ID="gcDepositChargeKey" runat="server" DataField="DepositChargeKey" /><wx:GridColumn ID="gcDescription" runat="server" DataField="Description" /><wx:GridColumn ID="gcAmount" runat="server" DataField="Amount" /></wx:Grid>
