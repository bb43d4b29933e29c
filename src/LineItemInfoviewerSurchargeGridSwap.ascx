<%@ Control Language="C#" %>
<wx:Grid ID="grdSurcharge" runat="server" Title="Surcharge" Component="LineItemCollection"><wx:GridColumn ID="gcLineItemKey" runat="server" DataField="LineItemKey" /><wx:GridColumn ID="gcCode" runat="server" DataField="LineItemSetup.Code" /><wx:GridColumn ID="gcLineItemAmount" runat="server" DataField="LineItemAmount" /></wx:Grid>
