// The rules and branches the viewer's jobs rest on, related cases grouped.
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

/// <summary>
/// Groups the checks on which keys open, which tabs each setup type gets, when action labels show,
/// how amounts are derived, and how answers are handled.
/// </summary>
public class ViewerRuleTests
{
    private readonly Viewer m_viewer = new Viewer();

    /// <summary>
    /// Removes one ID from the User element's space-separated AccessIDs and keeps the rest in
    /// order, so a single permission is taken away.
    /// </summary>
    private static Action<XDocument> Access(string removed)
    {
        return data => data.Root.Element("User").SetAttributeValue("AccessIDs", string.Join(" ",
            ((string)data.Root.Element("User").Attribute("AccessIDs")).Split(' ').Where(id => id != removed)));
    }

    [Fact]
    public void InitView_WithoutKeyOrAccessOrWithAnUnknownKey_OpensNoLineItem()
    {
        // A null key stops before any window opens, and the result names InitView.
        m_viewer.Open(null);
        Assert.Contains("Invalid Line Item key in InitView()", m_viewer.Result);
        Assert.DoesNotContain("OpenWindow", m_viewer.Page);
        // Without access ID 9990 nothing renders at all: no window and no html.
        m_viewer.Open("1001", Access("9990"));
        Assert.DoesNotContain("OpenWindow", m_viewer.Page);
        Assert.DoesNotContain("<html>", m_viewer.Page);
        // An unknown key finds no line item, so no tab pages are built.
        m_viewer.Open("4242");
        Assert.Contains("Null Line Item Object in complist in initialLoad()", m_viewer.Result);
        Assert.False(m_viewer.Has("tabPageSummary"));
    }

    /// <summary>
    /// Each row lists every tab expected for that key. Item 1003 lists the rate table because Has
    /// finds it in the markup even though CmdShowTab hides it.
    /// </summary>
    [Theory]
    [InlineData("1001", "tabPageSummary tabPageLineItem tabPageRateTable")]
    [InlineData("1002", "tabPageSummary tabPageLineItem tabPageCalculation tabPageRateTable tabPageTransactions")]
    [InlineData("1003", "tabPageSummary tabPageLineItem tabPageCalculation tabPageRateTable tabPageTransactions")]
    [InlineData("1004", "tabPageSummary tabPageLineItem tabPageCalculation tabPageRateTable tabPageTransactions")]
    [InlineData("1005", "tabPageSummary tabPageLineItem")]
    [InlineData("1006", "tabPageSummary")]
    [InlineData("1007", "tabPageSummary tabPageLineItem tabPagePenaltyTable")]
    [InlineData("1008", "tabPageSummary tabPageLineItem")]
    [InlineData("1009", "tabPageSummary")]
    [InlineData("1013", "tabPageSummary")]
    public void EachSetupType_GetsItsTabControl(string key, string tabPages)
    {
        m_viewer.Open(key);
        string[] expected = tabPages.Split(' ');
        // The check runs both ways over all six tab ids, so an extra tab fails just like a missing
        // one.
        foreach (string tabPage in new[] { "tabPageSummary", "tabPageLineItem", "tabPageCalculation", "tabPageRateTable", "tabPageTransactions", "tabPagePenaltyTable" })
            Assert.True(expected.Contains(tabPage) == m_viewer.Has(tabPage), tabPage);
    }

    [Theory]
    [InlineData("Account", "11", "Status", "Closed")]
    [InlineData("Account", "10", "Status", "TerminationPendingApproval")]
    [InlineData("Bill", "100", "IsPosted", "false")]
    [InlineData("Bill", "100", "IsReversed", "true")]
    public void ActionLabels_AreHiddenForAClosedAccountOrAnUnpostedOrReversedBill(string table, string key, string attribute, string value)
    {
        // Changes to account 11 are checked on line item 1011, and the other changes on 1001.
        m_viewer.Open(table == "Account" && key == "11" ? "1011" : "1001", Viewer.Set(table, key, attribute, value));
        Assert.True(m_viewer.Has("lblBillNo"));
        // Only the page before uccTabControl is searched, so lbl links inside the tabs don't
        // count.
        Assert.DoesNotContain("<a id=\"lbl", m_viewer.Page.Substring(0, m_viewer.Page.IndexOf("uccTabControl")));
    }

    [Fact]
    public void ActionLabels_FollowAccessIdsAndWhetherTheLineItemCanBePenalized()
    {
        // Removing access 9996 hides only the adjust link; adjust-to-zero and penalize stay.
        m_viewer.Open("1001", Access("9996"));
        Assert.False(m_viewer.Has("lblAdjustLineItem"));
        Assert.True(m_viewer.Has("lblAdjustLineItemToZero") && m_viewer.Has("lblPenalizeLineItem"));
        // A far-future penalty date, or an InCollection pending type, each hide the penalize link
        // on its own.
        m_viewer.Open("1001", Viewer.Set("LineItem", "1001", "PenaltyDate", "2099-01-01"));
        Assert.False(m_viewer.Has("lblPenalizeLineItem"));
        m_viewer.Open("1001", Viewer.Set("LineItem", "1001", "PendingType", "InCollection"));
        Assert.False(m_viewer.Has("lblPenalizeLineItem"));
        // Item 1004 gets neither adjust link but keeps the waive link.
        m_viewer.Open("1004");
        Assert.False(m_viewer.Has("lblAdjustLineItem") || m_viewer.Has("lblAdjustLineItemToZero"));
        Assert.True(m_viewer.Has("lblWaivePenalty"));
        // On disputed item 1010, removing access 33346 replaces the bold dispute label with the
        // OnClickDispute link.
        m_viewer.Open("1010", Access("33346"));
        Assert.Contains("event=\"OnClickDispute\"", m_viewer.Page);
        Assert.False(m_viewer.Has("lblDisputedCode"));
    }

    [Theory]
    [InlineData("1007", null)]
    [InlineData("1008", null)]
    [InlineData("1009", null)]
    [InlineData("1003", "LateChargeLineItem")]
    public void PenaltyRefundPaymentAndLateCharges_ShowOnlyTheInformationSection(string key, string oneOffOption)
    {
        // Items 1007 to 1009 need no change. Item 1003 becomes a late charge through its setup's
        // OneOffTypeIndicator.
        m_viewer.Open(key, oneOffOption == null ? null : Viewer.Set("LineItemSetup", "32", "OneOffTypeIndicator", oneOffOption));
        Assert.True(m_viewer.Has("lblBillNo") && m_viewer.Has("lblLineItem"));
        Assert.DoesNotContain("<a id=\"lbl", m_viewer.Page.Substring(0, m_viewer.Page.IndexOf("uccTabControl")));
    }

    [Theory]
    [InlineData("1009")]
    [InlineData("1007")]
    [InlineData("1008")]
    public void AdjustToZero_OfAPaymentPenaltyOrRefund_IsRefused(string key)
    {
        // The question is raised on 1001, then the view moves to the tested item before Yes. The
        // refusal is judged on the item shown at answer time, and no Adjustment row is written for
        // that key.
        m_viewer.Open("1001").Do("click", "lblAdjustLineItemToZero").Do("next", key).Do("answer", "Yes");
        Assert.Contains("MessageBox Information: Payment, penalty and refund line items cannot be adjusted to zero.", m_viewer.Page);
        Assert.Equal(0, Viewer.Rows(m_viewer.Data, "Adjustment", "LineItemKey", key));
    }

    [Fact]
    public void Answers_OtherThanExactlyYes_DoNothing()
    {
        m_viewer.Open("1001");
        // "No" and lowercase "yes" are both ignored: no message box, no child applet, and the data
        // keeps its 3 starting Adjustment rows.
        foreach (string answer in new[] { "No", "yes" })
        {
            m_viewer.Do("click", "lblAdjustLineItemToZero").Do("answer", answer);
            Assert.DoesNotContain("MessageBox", m_viewer.Page);
            m_viewer.Do("click", "lblPenalizeLineItem").Do("answer", answer);
            Assert.DoesNotContain("CallChildApplet", m_viewer.Page);
        }
        Assert.Equal(3, m_viewer.Data.Root.Elements("Adjustment").Count());
        // Each ignored answer still used up its question, so one more answer finds nothing open.
        m_viewer.Do("answer", "Yes");
        Assert.Contains("Nothing is open to answer or close.", m_viewer.Result);
    }

    [Fact]
    public void DepositOutstanding_IsCappedAtTheAccountsUnpaidDepositDemand()
    {
        m_viewer.Open("1004").Do("click", "tabPageLineItem");
        // With the base demand, deposit outstanding reads 80.00 with a (30.00) deposit adjustment.
        // Raising UnpaidDepositDemand to 500 shows 110.00 and $0.00, and 110 - 30 = 80.
        Assert.Equal("$80.00", m_viewer.Value("ebDepositOutstanding"));
        Assert.Equal("($30.00)", m_viewer.Value("ebDepositAdjustment"));
        Assert.Equal("$80.00", m_viewer.Value("ebTotalOutstanding"));
        m_viewer.Open("1004", Viewer.Set("Account", "10", "UnpaidDepositDemand", "500")).Do("click", "tabPageLineItem");
        Assert.Equal("$110.00", m_viewer.Value("ebDepositOutstanding"));
        Assert.Equal("$0.00", m_viewer.Value("ebDepositAdjustment"));
    }

    [Fact]
    public void TransactionsTab_OfADepositItem_ListsItsDepositTransactions()
    {
        m_viewer.Open("1004").Do("click", "tabPageTransactions");
        // Deposit transactions also list newest first, and their viewer key takes the D_ prefix.
        Assert.Contains("<a id=\"TRANNO_8002\" event=\"OnClickTransactionNumber\">8002</a></td><td>2026-10-06</td><td>Lee Park</td><td>Deposit</td><td>Payment</td><td>-10.00</td>", m_viewer.Page);
        Assert.True(m_viewer.Page.IndexOf("TRANNO_8002") < m_viewer.Page.IndexOf("TRANNO_8001"));
        m_viewer.Do("click", "TRANNO_8001");
        Assert.Contains("CallChildApplet Welririx.Billing.TransactionInfoViewerApplet(D_8001)", m_viewer.Page);
    }

    [Fact]
    public void SummaryOfAnAdjustment_ShowsItsStatusAndForACreditTheAppliedAndOtherAmounts()
    {
        m_viewer.Open("1006");
        Assert.Contains("Applied", m_viewer.Text("lblStatusTemplate"));
        // Credit 602 adds up: (60.00) credit plus 35.00 applied plus 5.00 other leaves (20.00)
        // remaining.
        Assert.Equal("($60.00)", m_viewer.Value("ebCreditCharges602"));
        Assert.Equal("$35.00", m_viewer.Value("ebApplied602"));
        Assert.Equal("$5.00", m_viewer.Value("ebOther602"));
        Assert.Equal("($20.00)", m_viewer.Value("ebRemainingBalance602"));
        m_viewer.Open("1013");
        Assert.Contains("Applied", m_viewer.Text("lblStatusTemplate"));
        // Deposit adjustment 610 has nothing applied, so its remaining balance is the full
        // (20.00).
        Assert.Equal("$0.00", m_viewer.Value("ebApplied610"));
        Assert.Equal("($20.00)", m_viewer.Value("ebRemainingBalance610"));
        m_viewer.Open("1005");
        Assert.Contains("Unpaid", m_viewer.Text("lblStatusTemplate"));
        // Item 1005's principal charge prints without a dollar sign.
        Assert.Equal("12.00", m_viewer.Text("lblPrincipalChargeAmount"));
        foreach (string key in new[] { "1006", "1013" })
        {
            // One combined change sets both 602 and 610 to not fully paid and Approved. The same
            // data then serves 1006, labelled 602, and 1013, labelled 610.
            m_viewer.Open(key, Viewer.Set("Adjustment", "602", "IsFullyPaid", "N") + Viewer.Set("Adjustment", "602", "Status", "Approved")
                + Viewer.Set("DepositAdjustment", "610", "IsFullyPaid", "N") + Viewer.Set("DepositAdjustment", "610", "Status", "Approved"));
            Assert.Contains("Approved", m_viewer.Text("lblApprovalStatus" + (key == "1006" ? "602" : "610")));
            Assert.Equal("== result: Success", m_viewer.Result);
        }
    }

    [Fact]
    public void SummaryOfASurcharge_ListsTheLineItemsOfTheBillItIsLinkedTo()
    {
        // Surcharge 1014 lists line items 1001 and 1010 with code and amount, and does not list
        // 1011.
        m_viewer.Open("1014");
        Assert.Contains("<table id=\"grdSurcharge\" title=\"Surcharge\">", m_viewer.Page);
        Assert.Contains("<tr><td>1001</td><td>USE</td><td>90.00</td></tr>", m_viewer.Page);
        Assert.Contains("<tr><td>1010</td><td>USE</td><td>30.00</td></tr>", m_viewer.Page);
        Assert.DoesNotContain("<td>1011</td>", m_viewer.Page);
    }

    [Fact]
    public void CalculationsTab_OfAOneOffCharge_ShowsUnitsTimesRatesAndItsCharges()
    {
        m_viewer.Open("1003").Do("click", "tabPageCalculation");
        // One-off item 1003 shows its formula as a title and charge 700 at $55.00, with no units
        // input.
        Assert.Contains("<input id=\"ebCalculationDetail\" title=\"(Units x Rates) x Quantity\"", m_viewer.Page);
        Assert.Equal("$55.00", m_viewer.Value("ebAmount700"));
        Assert.False(m_viewer.Has("ebUnits"));
    }

    [Fact]
    public void RateCode_WithoutRateTableDetailAccess_IsNoLink()
    {
        // Without access 35665 the rate code is plain cell text, and clicking its id opens
        // nothing.
        m_viewer.Open("1002", Access("35665")).Do("click", "tabPageRateTable");
        Assert.Contains("<td>RC-1</td>", m_viewer.Page);
        m_viewer.Do("click", "gcRateCode_1601");
        Assert.DoesNotContain("CallChildApplet", m_viewer.Page);
    }
}
