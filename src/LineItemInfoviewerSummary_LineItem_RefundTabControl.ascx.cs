/*
 * Code-behind for a user control that places a tab pane with Summary and Line Item pages inside a
 * refund group area. Its tab page field names match the penalty tab control's, which is allowed
 * because the two classes are separate.
 */
using System;
using Welririx.Utility;

namespace Welririx.Billing 
{
    /// <summary>
    /// Summary description for LineItemInfoviewerSummary_LineItem_RefundTabControl.
    /// </summary>
    public class LineItemInfoviewerSummary_LineItem_RefundTabControl : System.Web.UI.UserControl 
    {
        protected Welririx.UI.Web.Controls.GroupArea gaRefund;
        protected Welririx.UI.Web.Controls.TabPane tpRefundInfoviewerTabcontrol;
        protected Welririx.UI.Web.Controls.TabPage tabPageSummary;
        protected Welririx.UI.Web.Controls.TabPage tabPageLineItem;

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
