/*
 * Code-behind for a summary-tab user control that shows penalty charges, adjustments, payments and
 * unpaid balance in edit boxes inside a group area.
 */
using System;
using Welririx.Utility;

namespace Welririx.Billing 
{
    /// <summary>
    /// Summary description for LineItemInfoviewerSummaryTabPenaltyInformationSwap.
    /// </summary>
    public class LineItemInfoviewerSummaryTabPenaltyInformationSwap : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GroupArea gaInformationInSummaryTab;
        protected Welririx.UI.Web.Controls.EditBox ebPenaltyCharges;
        protected Welririx.UI.Web.Controls.EditBox ebPenaltyAdjustments;
        protected Welririx.UI.Web.Controls.EditBox ebPenaltyPayments;
        protected Welririx.UI.Web.Controls.EditBox ebUnpaidBalance;
        /// <summary>
        /// Label1 is bound by that exact ID, so the markup element must also be named Label1;
        /// Page_Load below fills none of these boxes.
        /// </summary>
        protected Welririx.UI.Web.Controls.Label Label1;

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
