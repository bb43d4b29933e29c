<%@ Control Language="C#" Inherits="Welririx.Billing.LineItemInfoviewerPenaltyTabGroupAreaSwap" %>
<wx:GroupArea ID="gaPenalty" runat="server" />
