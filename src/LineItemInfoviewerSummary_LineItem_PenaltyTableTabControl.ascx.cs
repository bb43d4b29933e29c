/*
 * Code-behind for a user control that places a tab pane with Summary, Line Item and Penalty Table
 * pages inside a penalty group area. Page_Load has no body, so this class sets neither the
 * selected tab nor any page content.
 */
using System;
using Welririx.Utility;

namespace Welririx.Billing 
{
    /// <summary>
    /// Summary description for LineItemInfoviewerSummary_LineItem_PenaltyTableTabControl.
    /// </summary>
    public class LineItemInfoviewerSummary_LineItem_PenaltyTableTabControl : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GroupArea gaPenalty;
        protected Welririx.UI.Web.Controls.TabPane tpPenaltyInfoviewerTabcontrol;
        protected Welririx.UI.Web.Controls.TabPage tabPageSummary;
        protected Welririx.UI.Web.Controls.TabPage tabPageLineItem;
        protected Welririx.UI.Web.Controls.TabPage tabPagePenaltyTable;

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
