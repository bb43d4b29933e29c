/*
 * Code-behind for a user control whose one bound control is the gaPenalty group area; Page_Load
 * adds no behavior.
 */
using System;

namespace Welririx.Billing 
{
    /// <summary>
    /// Summary description for LineItemInfoviewerPenaltyTabGroupAreaSwap.
    /// </summary>
    public class LineItemInfoviewerPenaltyTabGroupAreaSwap : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GroupArea gaPenalty;

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
