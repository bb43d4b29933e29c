/*
 * Code-behind for a user control that holds a single UserControlContainer, uccPenalty, bound by ID
 * from the markup; Page_Load leaves it untouched.
 */
using System;
using Welririx.Utility;

namespace Welririx.Billing 
{
    /// <summary>
    /// Summary description for LineItemInfoviewerPenaltyTabUserContainerControlSwap.
    /// </summary>
    public class LineItemInfoviewerPenaltyTabUserContainerControlSwap : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.UserControlContainer uccPenalty;

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
