<%@ Control Language="C#" %>
<wx:GroupArea ID="gaInformationInSummaryTab" runat="server">
  <wx:EditBox ID="ebCreditAmount" LabelText="Credit Amount" FormatType="Currency" DecimalPlaces="2" Enabled="false" runat="server" />
  <wx:EditBox ID="ebApplied" LabelText="Applied" FormatType="Currency" DecimalPlaces="2" Enabled="false" runat="server" />
  <wx:EditBox ID="ebOther" LabelText="Other" FormatType="Currency" DecimalPlaces="2" Enabled="false" runat="server" />
  <wx:EditBox ID="ebRemainingBalance" LabelText="Remaining Balance" FormatType="Currency" DecimalPlaces="2" Enabled="false" runat="server" />
</wx:GroupArea>
