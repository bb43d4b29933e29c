// One test a job of the Line Item info viewer, through the host as the start drives it.
using System.Linq;
using Xunit;

/// <summary>
/// Each test drives one user job of the viewer from start to finish and checks the host's printed
/// output. An expected string must match the rendered markup character for character, including
/// attribute order and currency formatting.
/// </summary>
public class ViewerJobTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own Viewer, but all
    /// of them share one static host. Each test starts with Open, which hands the host a fresh copy
    /// of the test data with any change applied.
    /// </summary>
    private readonly Viewer m_viewer = new Viewer();

    [Fact]
    public void Open_ShowsCommonSectionAndTheTabControlOfItsSetupType()
    {
        m_viewer.Open("1001");
        // The host prints its calls, such as OpenWindow, as lines of text, so the page address and
        // window size are checked as one string.
        Assert.Contains("OpenWindow ~/ManageLineItemInfoviewer.aspx 750x700", m_viewer.Page);
        Assert.Contains("T-100", m_viewer.Text("lblBillNo"));
        Assert.Contains("USE - Usage", m_viewer.Text("lblLineItem"));
        Assert.Contains("USAGE", m_viewer.Text("lblLineItemType"));
        // Has only looks for the id attribute. Line item 1001 must render the rate table tab and
        // must not render the calculations tab.
        Assert.True(m_viewer.Has("tabPageRateTable") && !m_viewer.Has("tabPageCalculation"));
        // Result is the first printed line that starts with "== result: ", so only that line is
        // compared.
        Assert.Equal("== result: Success", m_viewer.Result);
    }

    [Fact]
    public void NextAndPrevious_RenderTheOtherLineItem()
    {
        // "next" and "previous" carry the key of the item to render. Item 1002 has another setup
        // type and brings the calculations tab with it.
        m_viewer.Open("1001").Do("next", "1002");
        Assert.Contains("BASE - Base", m_viewer.Text("lblLineItem"));
        Assert.True(m_viewer.Has("tabPageCalculation"));
        m_viewer.Do("previous", "1001");
        Assert.Contains("USE - Usage", m_viewer.Text("lblLineItem"));
    }

    [Fact]
    public void SummaryTab_ShowsChargeAndStatus()
    {
        m_viewer.Open("1001");
        // Currency prints with a dollar sign and two decimals. A second Open starts again from the
        // data file.
        Assert.Equal("$90.00", m_viewer.Text("lblPrincipalChargeAmount"));
        Assert.Contains("Unpaid", m_viewer.Text("lblStatus"));
        // Setting account service 20 to the Quantity asset type adds quantity field titles whose
        // ids end in 21 and 22.
        m_viewer.Open("1001", Viewer.Set("AccountService", "20", "AssetType", "Quantity"));
        Assert.Equal("Bins", m_viewer.Text("lblQuatityFieldTitle21"));
        Assert.Equal("Carts", m_viewer.Text("lblQuatityFieldTitle22"));
    }

    [Fact]
    public void LineItemTab_ShowsBalancesAndPayments()
    {
        // The balances are inputs on the line item tab, so that tab is clicked before any value is
        // read.
        m_viewer.Open("1001").Do("click", "tabPageLineItem");
        Assert.Equal("$90.00", m_viewer.Value("ebPrincipalAssessed"));
        Assert.Equal("$45.00", m_viewer.Value("ebPrincipalOutstanding"));
        Assert.Equal("$1.00", m_viewer.Value("ebPenaltyOutstanding"));
        Assert.Equal("$94.00", m_viewer.Value("ebTotal"));
        // Negative amounts print in parentheses. The totals agree: 94 minus 16 adjusted, 27 paid
        // and 5 rebated leaves the 46 outstanding.
        Assert.Equal("($16.00)", m_viewer.Value("ebTotalAdjustment"));
        Assert.Equal("($27.00)", m_viewer.Value("ebTotalPaid"));
        Assert.Equal("($5.00)", m_viewer.Value("ebTotalRebated"));
        Assert.Equal("$46.00", m_viewer.Value("ebTotalOutstanding"));
        // Payment and credit rows are matched as whole table rows, so column order and plain
        // two-decimal formatting are part of the check.
        Assert.Contains("<tr><td>400</td><td>10/5/2026</td><td>B-4</td><td>4001</td><td>50.00</td><td>-25.00</td></tr>", m_viewer.Page);
        Assert.Contains("<tr><td>602</td><td>GOODWILL</td><td>Goodwill</td><td>-60.00</td><td>0</td><td>35.00</td></tr>", m_viewer.Page);
    }

    [Fact]
    public void CalculationsTab_ShowsFormulaAndResults()
    {
        m_viewer.Open("1002").Do("click", "tabPageCalculation");
        // The units input has value 12 and its formula as title. The penalty input has its title
        // right after its id, with no value attribute.
        Assert.Contains("<input id=\"ebUnits\" value=\"12\" title=\"Meter.Size * 3\"", m_viewer.Page);
        Assert.Contains("<input id=\"ebPenalty\" title=\"LATE\"", m_viewer.Page);
        Assert.Equal("$1.80", m_viewer.Value("ebResultPenalty"));
    }

    [Fact]
    public void RateTableTab_RateCodeOpensTheRateTableDetail()
    {
        m_viewer.Open("1002").Do("click", "tabPageRateTable");
        // The rate code cell is a link that raises OnClickRateCode. Its id ends in the detail key
        // 1601, which the child applet then receives.
        Assert.Contains("<td><a id=\"gcRateCode_1601\" event=\"OnClickRateCode\">RC-1</a></td><td>2/1/2026</td><td>36.00</td>", m_viewer.Page);
        m_viewer.Do("click", "gcRateCode_1601");
        Assert.Contains("CallChildApplet Welririx.Resources.RateTable.ManageRateTableDetailApplet(1601)", m_viewer.Page);
        // The four changes join with +, a multicast delegate that Open runs in order. They mark
        // 1002 and 1001 as variants with actual amounts of -5.00 and 5.00, after which lblShowWork
        // appears and the step still succeeds.
        m_viewer.Open("1002", Viewer.Set("LineItem", "1002", "IsVariant", "true") + Viewer.Set("LineItem", "1002", "ActualAmount", "-5.00")
            + Viewer.Set("LineItem", "1001", "IsVariant", "true") + Viewer.Set("LineItem", "1001", "ActualAmount", "5.00")).Do("click", "tabPageRateTable");
        Assert.True(m_viewer.Has("lblShowWork"));
        Assert.Equal("== result: Success", m_viewer.Result);
    }

    [Fact]
    public void TransactionsTab_ListsTransactionsNewestFirstAndOpensOne()
    {
        m_viewer.Open("1002").Do("click", "tabPageTransactions");
        Assert.Contains("<tr><td><a id=\"TRANNO_5051\" event=\"OnClickTransactionNumber\">5051</a></td><td>2026-10-02</td><td>Lee Park</td><td>Penalty</td><td>Adjustment</td><td>-1.00</td></tr>", m_viewer.Page);
        Assert.Contains("<tr><td><a id=\"TRANNO_5050\" event=\"OnClickTransactionNumber\">5050</a></td><td>2026-09-29</td><td>Lee Park</td><td>Principal</td><td>Charge</td><td>36.00</td></tr>", m_viewer.Page);
        // Newest first is checked by position: transaction 5051, the later one, must appear in the
        // page before 5050.
        Assert.True(m_viewer.Page.IndexOf("TRANNO_5051") < m_viewer.Page.IndexOf("TRANNO_5050"));
        m_viewer.Do("click", "TRANNO_5050");
        // The transaction viewer gets the number with an A_ prefix. Deposit transactions use D_.
        Assert.Contains("CallChildApplet Welririx.Billing.TransactionInfoViewerApplet(A_5050)", m_viewer.Page);
    }

    [Fact]
    public void PenaltyTableTab_ShowsPenaltyCodeStagesAndTotal()
    {
        m_viewer.Open("1007").Do("click", "tabPagePenaltyTable");
        // On penalty item 1007 the penalty code label id ends in 960, the key its penalty table
        // detail later opens with.
        Assert.Contains("LATE", m_viewer.Text("lblPenaltyInfoviewer_960"));
        Assert.Contains("Total Amount $4.00", m_viewer.Text("lblPenaltyAmountSummary"));
        Assert.Contains("Minimum Charge", m_viewer.Text("lblMinMaxCharge1001"));
        Assert.Contains("<td>Once</td><td>30</td><td>4</td><td>90.00</td><td>4.00</td><td>980</td></tr>", m_viewer.Page);
        // The daily column is absent with the base data. It appears once stage 980 gets
        // DailyNumberOfDays set to 3.
        Assert.DoesNotContain("gcDailyNumber", m_viewer.Page);
        m_viewer.Open("1007", Viewer.Set("LineItemPenaltyStage", "980", "DailyNumberOfDays", "3")).Do("click", "tabPagePenaltyTable");
        Assert.Contains("<th>gcDailyNumber</th>", m_viewer.Page);
    }

    [Fact]
    public void AdjustLineItem_OpensTheAdjustAppletAndRendersThePageOnClose()
    {
        m_viewer.Open("1001").Do("click", "tabPageLineItem").Do("click", "lblAdjustLineItem");
        // A child applet call is printed with the callback that runs when the applet closes.
        Assert.Contains("CallChildApplet Welririx.Billing.ManageAdjustLineItemApplet(1001) closes to OnCloseAdjustLineItem", m_viewer.Page);
        Assert.True(m_viewer.Has("ebTotalOutstanding"));
        // Closing with result 1 renders the page again from the summary, so the line item tab
        // inputs are gone.
        m_viewer.Do("close", "1");
        Assert.False(m_viewer.Has("ebTotalOutstanding"));
        Assert.True(m_viewer.Has("lblPrincipalChargeAmount"));
    }

    [Fact]
    public void AdjustToZero_AnsweredYes_RecordsTheAdjustmentAndZeroesTheBalance()
    {
        m_viewer.Open("1001").Do("click", "lblAdjustLineItemToZero");
        // The question is printed with the callback that takes its answer. Nothing changes until
        // "answer" is sent.
        Assert.Contains("MessageBox YesNo: Adjust the remaining balance of this line item to zero? answers to OnConfirmAdjustLineItemZero", m_viewer.Page);
        m_viewer.Do("answer", "Yes");
        Assert.Contains("MessageBox Information: The remaining balance of the line item was adjusted to zero.", m_viewer.Page);
        m_viewer.Do("click", "tabPageLineItem");
        // The 46.00 outstanding is adjusted away, so total adjustment goes from (16.00) to
        // (62.00). One Adjustment row of -46.00 lands in the host's data, where Rows matches an
        // attribute or a child element.
        Assert.Equal("$0.00", m_viewer.Value("ebTotalOutstanding"));
        Assert.Equal("($62.00)", m_viewer.Value("ebTotalAdjustment"));
        Assert.Equal(1, Viewer.Rows(m_viewer.Data, "Adjustment", "Amount", "-46.00"));
    }

    [Fact]
    public void Penalize_AnsweredYes_OpensTheOneOffPenaltyRun()
    {
        m_viewer.Open("1001").Do("click", "lblPenalizeLineItem");
        // Penalize asks through QuestionBox, not MessageBox. After Yes, only the start of the
        // one-off run call, with mode OneOffPenalty, is checked.
        Assert.Contains("QuestionBox: Run a One-Off Penalty run for this line item? answers to OnConfirmPenalize", m_viewer.Page);
        m_viewer.Do("answer", "Yes");
        Assert.Contains("CallChildApplet Welririx.Billing.PenaltyRunOneOffApplet(LineItem 1001, OneOffPenalty, ", m_viewer.Page);
    }

    [Fact]
    public void ProjectPenalty_OpensTheOneOffRunAndItsCloseKeepsThePage()
    {
        m_viewer.Open("1001").Do("click", "tabPageLineItem").Do("click", "lblProjectLineItem");
        Assert.Contains("CallChildApplet Welririx.Billing.PenaltyRunOneOffApplet(LineItem 1001, ProjectPenalty, ", m_viewer.Page);
        // Closing the ProjectPenalty run leaves the line item tab on screen, while closing
        // WaivePenalty below renders the page again.
        m_viewer.Do("close", "ProjectPenalty");
        Assert.True(m_viewer.Has("ebTotalOutstanding"));
    }

    [Fact]
    public void WaivePenalty_OpensTheWaiveRunAndItsCloseRendersThePage()
    {
        m_viewer.Open("1001").Do("click", "tabPageLineItem").Do("click", "lblWaivePenalty");
        Assert.Contains("CallChildApplet Welririx.Billing.PenaltyRunWaivePenaltyApplet(LineItem 1001, WaivePenalty, ", m_viewer.Page);
        m_viewer.Do("close", "WaivePenalty");
        Assert.False(m_viewer.Has("ebTotalOutstanding"));
    }

    [Fact]
    public void Dispute_OpensTheDisputeAppletAndOnlyACancelKeepsThePage()
    {
        m_viewer.Open("1001").Do("click", "tabPageLineItem").Do("click", "lblDispute");
        // Line item 1001 is the middle argument. Close result 2 keeps the page; result 1 renders
        // it again.
        Assert.Contains("CallChildApplet Welririx.Billing.ManageDisputeApplet(0, 1001, 0) closes to OnDisputeClose", m_viewer.Page);
        m_viewer.Do("close", "2");
        Assert.True(m_viewer.Has("ebTotalOutstanding"));
        m_viewer.Do("click", "lblDispute").Do("close", "1");
        Assert.False(m_viewer.Has("ebTotalOutstanding"));
    }

    [Fact]
    public void DisputedLineItem_ShowsItsDisputeAndOpensItsViewers()
    {
        m_viewer.Open("1010");
        // A disputed item shows its code and assignee as bold labels and drops the OnClickDispute
        // link. Both labels open viewers that close to OnDisputeCodeClose.
        Assert.Equal("<B>HIGH</B>", m_viewer.Text("lblDisputedCode"));
        Assert.Equal("<B>Lee Park</B>", m_viewer.Text("lblAssignedToName"));
        Assert.DoesNotContain("event=\"OnClickDispute\"", m_viewer.Page);
        m_viewer.Do("click", "lblDisputedCode");
        Assert.Contains("CallChildApplet Welririx.Billing.DisputeInfoViewerApplet(0, 1010, 0) closes to OnDisputeCodeClose", m_viewer.Page);
        m_viewer.Do("click", "lblAssignedToName");
        Assert.Contains("CallChildApplet Welririx.Resources.EmployeeViewerApplet(E7) closes to OnDisputeCodeClose", m_viewer.Page);
    }

    [Fact]
    public void LinkedViewers_OpenOnTheKeyAtTheEndOfTheClickedId()
    {
        // Most links pass the number after the last underscore of their id. The application fee
        // link 1200 opens application 1450 instead.
        m_viewer.Open("1012").Do("click", "lblAppFeeDetails_1200");
        Assert.Contains("CallChildApplet Welririx.CDR.Building.BldgApplicationViewerApplet(1450)", m_viewer.Page);
        m_viewer.Open("1007").Do("click", "lblPenaltyKey_900");
        Assert.Contains("CallChildApplet Welririx.Billing.PenaltyInfoviewerApplet(900)", m_viewer.Page);
        // The penalty's line item link opens this same viewer applet on line item 1001.
        m_viewer.Do("click", "tabPageLineItem").Do("click", "lblPenaltyLineItemCode#_1001");
        Assert.Contains("CallChildApplet Welririx.Billing.ManageLineItemInfoviewerApplet(1001)", m_viewer.Page);
        m_viewer.Do("click", "tabPagePenaltyTable").Do("click", "lblPenaltyInfoviewer_960");
        Assert.Contains("CallChildApplet Welririx.Billing.ManagePenaltyTableDetailApplet(960)", m_viewer.Page);
        m_viewer.Open("1008").Do("click", "lblRefund_990");
        Assert.Contains("CallChildApplet Welririx.Billing.RefundInfoviewerApplet(990)", m_viewer.Page);
        m_viewer.Do("click", "tabPageLineItem").Do("click", "lblRefundAdjustmentKey_603");
        Assert.Contains("CallChildApplet Welririx.Billing.AdjustmentInfoviewerApplet(603)", m_viewer.Page);
        m_viewer.Do("click", "lblRefundOverpaymentKey_402");
        Assert.Contains("CallChildApplet Welririx.Billing.PaymentInfoviewerApplet(402)", m_viewer.Page);
    }

    [Fact]
    public void OneOffChargeWithoutRates_HidesTheRateTableTab()
    {
        m_viewer.Open("1003");
        // CmdShowTab hides the rate table tab of one-off item 1003, and item 1002 sends no such
        // command.
        Assert.Contains("CmdShowTab tpLineItemInfoviewerTabcontrol tabPageRateTable show=False", m_viewer.Page);
        m_viewer.Open("1002");
        Assert.DoesNotContain("CmdShowTab", m_viewer.Page);
    }
}
