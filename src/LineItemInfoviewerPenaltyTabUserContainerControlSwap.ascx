<%@ Control Language="C#" Inherits="Welririx.Billing.LineItemInfoviewerPenaltyTabUserContainerControlSwap" %>
<wx:UserControlContainer ID="uccPenalty" runat="server" />
