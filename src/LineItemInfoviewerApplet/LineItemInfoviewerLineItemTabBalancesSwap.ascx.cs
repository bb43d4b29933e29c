/*
 * Code-behind for a user control that lays out a line item's balances as labelled rows of edit
 * boxes inside group areas. ASP.NET binds each protected field to the markup control with the same
 * ID. OnInit attaches Page_Load to the Load event before the base init runs, so Page_Load executes
 * later in the same request. Page_Load has an empty body, so this class sets none of the values
 * shown.
 */
using System;
using Welririx.Utility;

namespace LineItemInfoviewerApplet
{
    /// <summary>
    /// Summary description for LineItemInfoviewerLineItemTabBalancesSwap.
    /// </summary>
    public class LineItemInfoviewerLineItemTabBalancesSwap : System.Web.UI.UserControl
    {
        /// <summary>
        /// ASP.NET assigns each field from the markup control whose ID matches the field name, so
        /// renaming a field without renaming that ID leaves the field null.
        /// </summary>
        protected Welririx.UI.Web.Controls.Label lblAssessed;
        protected Welririx.UI.Web.Controls.EditBox ebDeposit;
        protected Welririx.UI.Web.Controls.Label lblPaid;
        protected Welririx.UI.Web.Controls.Label lblAdjustment;
        protected Welririx.UI.Web.Controls.Label lblOutstanding;
        protected Welririx.UI.Web.Controls.EditBox ebDepositPaid;
        protected Welririx.UI.Web.Controls.EditBox ebPenaltyOutstanding;
        protected Welririx.UI.Web.Controls.Label lblAdjustmentLine;
        protected Welririx.UI.Web.Controls.EditBox ebPrincipalAssessed;
        protected Welririx.UI.Web.Controls.EditBox ebTotal;
        protected Welririx.UI.Web.Controls.EditBox ebPenalty;
        protected Welririx.UI.Web.Controls.EditBox ebPrincipalAdjustment;
        protected Welririx.UI.Web.Controls.EditBox ebPenaltyAdjustment;
        protected Welririx.UI.Web.Controls.EditBox ebDepositAdjustment;
        protected Welririx.UI.Web.Controls.EditBox ebTotalAdjustment;
        protected Welririx.UI.Web.Controls.EditBox ebPrincipalPaid;
        protected Welririx.UI.Web.Controls.EditBox ebPenaltyPaid;
        protected Welririx.UI.Web.Controls.EditBox ebTotalPaid;
        protected Welririx.UI.Web.Controls.EditBox ebPrincipalOutstanding;
        protected Welririx.UI.Web.Controls.EditBox ebDepositOutstanding;
        protected Welririx.UI.Web.Controls.EditBox ebTotalOutstanding;
        protected Welririx.UI.Web.Controls.Label lblAssessedLine;
        protected Welririx.UI.Web.Controls.Label lblPaidLine;
        protected Welririx.UI.Web.Controls.GroupArea Grouparea1;
        protected Welririx.UI.Web.Controls.GroupArea gaLineITemBalances;
        protected Welririx.UI.Web.Controls.Label lblOutstandingLine;

        /// <summary>
        /// Runs through the handler that InitializeComponent attaches to Load, after OnInit;
        /// anything added here executes on every request, postbacks included.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
