/*
 * Code-behind for a user control that holds a penalty-stage grid and its columns inside a group
 * area. Each field binds by ID to the matching markup control. Page_Load has no body, so this
 * class gives the grid no rows, data source or column settings.
 */
using System;
using Welririx.Utility;

namespace Welririx.Billing 
{
    /// <summary>
    /// Summary description for LineItemInfoviewerPenaltyStageGridSwap.
    /// </summary>
    public class LineItemInfoviewerPenaltyStageGridSwap : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GroupArea gaPenaltyStage;
        protected Welririx.UI.Web.Controls.Grid grdPenaltyStage;
        protected Welririx.UI.Web.Controls.GridColumn gcPenaltyStageCharge;
        protected Welririx.UI.Web.Controls.GridColumn gcFrequencyType;
        protected Welririx.UI.Web.Controls.GridColumn gcNumberOfDays;
        protected Welririx.UI.Web.Controls.GridColumn gcChargeAmount;
        protected Welririx.UI.Web.Controls.GridColumn gcLineItemAmount;
        protected Welririx.UI.Web.Controls.GridColumn gcPenaltyAmount;
        protected Welririx.UI.Web.Controls.GridColumn gcPenaltyStageKey;

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
