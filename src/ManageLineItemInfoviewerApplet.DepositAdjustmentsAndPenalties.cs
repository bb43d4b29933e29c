/*
 * Builds the deposit-adjustment, penalty and refund parts of a line item infoviewer's Summary,
 * Line Item and Penalty tabs, adding controls at run time through a DynamicGUI. Each render method
 * calls SetParent before it adds a group area, template, label or user-control container, so the
 * order of SetParent and Add calls decides where each control ends up. Data comes from DataTables
 * passed in by the caller, components held in CompList, newly created components, and a
 * DataSetPager kept in state under m_SVPENALTYTRANSACTIONS. Controls that repeat per row get the
 * row's key added to their IDs, and controls loaded from .ascx swaps are looked up by their
 * designer ID and renamed straight away. Each method returns a Result, and most skip later steps
 * once that Result holds a failure.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls; 

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;

using Welririx.Resources;
using Welririx.FeeItemLookup;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.WebPartApplet;
using Welririx.UI.Web.WebPartApplet.Create;
using Welririx.UI.Web.WebPartApplet.Search;
using Welririx.UI.Web.WebPartApplet.Modify;
using Welririx.UI.Web.WebPartApplet.Show;
using Welririx.UI.Web.WebPartApplet.Browse;

using Welririx.Contact;
using Welririx.RateTable;
using Welririx.RateTable.Services;

using Welririx.FinancialTransactionRule;


namespace Welririx.Billing
{
	public partial class ManageLineItemInfoviewerApplet : InfoViewerApplet
	{
        #region #LineItem Summary Tab

        /// <summary>
        /// Picks one status for all the adjustments, then writes it and each adjustment's approval
        /// details. If no row has gcIsFullyPaid 'N', the status is "Applied" for the credit type
        /// and "Paid" for any other type. If at least one row is unpaid, only the debit type gets
        /// "Unpaid", and every other type keeps an empty status and gets no STATUS group area. For
        /// example, a debit type with two rows, one of them 'N', shows "Unpaid", and each row then
        /// gets its own group area because there are two rows.
        /// </summary>
        private Result RenderSummaryDepositAdjustmentStatusSection(DynamicGUI p_objDynamicGUI, string p_strLineItemType, DataTable p_dTableDepositAdjustment)
        {
            Result result = Result.Success;
            string strDepositAdjustmentStatus = NullDefault.StringDefault;

            // An empty table returns no rows here, so it takes the "all paid" branch and gets
            // "Applied" or "Paid" even though no adjustment rows exist.
            DataRow[] unpaidRows = p_dTableDepositAdjustment.Select("gcIsFullyPaid = 'N'");

            if (unpaidRows.Length <= 0)
            {
                if (p_strLineItemType.Equals("CreditDepositAdjustmentType"))
                {
                    strDepositAdjustmentStatus = "Applied";
                }
                else
                {
                    strDepositAdjustmentStatus = "Paid";
                }
            }
            else
            {
                if (p_strLineItemType.Equals("DebitDepositAdjustmentType"))
                {
                    strDepositAdjustmentStatus = "Unpaid";
                }
            }

            if (result.IsSuccess)
            {
                // The group area is created only when a status was chosen. The single-row branch
                // below parents to that group area only when it exists.
                if (strDepositAdjustmentStatus != NullDefault.StringDefault)
                {
                    // The group area ID has no key suffix, so this method can add it only once per
                    // DynamicGUI.
                    result += CreateDynamicGroupArea(p_objDynamicGUI, "gaSummaryDepositAdjustmentStatus", "32x32_PaymentStatus.gif", "STATUS");

                    p_objDynamicGUI.SetParent("gaSummaryDepositAdjustmentStatus");
                    result += CreateDynamicTemplate(p_objDynamicGUI, 500, "StatusTemplate", strDepositAdjustmentStatus);
                }

                // Once a step fails, the IsSuccess check skips the controls for every remaining
                // row.
                foreach (DataRow adjustmentRow in p_dTableDepositAdjustment.Rows)
                {
                    if (result.IsSuccess)
                    {
                        // With one adjustment and a chosen status, its approval details go straight
                        // into the status group area. Otherwise each gets its own group area whose
                        // ID ends in its adjustment key, so the control IDs stay unique.
                        if (p_dTableDepositAdjustment.Rows.Count == 1 && strDepositAdjustmentStatus != NullDefault.StringDefault)
                        {
                            if (result.IsSuccess)
                            {
                                // An approval status template is added only when the row's
                                // gcStatus converts to a non-empty string. Its ID ends in the
                                // adjustment key.
                                if (Converter.CastToString(adjustmentRow["gcStatus"]) != NullDefault.StringDefault)
                                {
                                    p_objDynamicGUI.SetParent("gaSummaryDepositAdjustmentStatus");
                                    result += CreateDynamicTemplate(p_objDynamicGUI, 500, "ApprovalStatus" + Converter.CastToString(adjustmentRow["gcAdjustmentKey"]), Converter.CastToString(adjustmentRow["gcStatus"]));
                                }
                            }
                            if (result.IsSuccess)
                            {
                                // Both the status author and the date must be set. gcStatusDate is
                                // cast straight to DateTime, so on every row that gets this far
                                // the column must hold a DateTime value.
                                if (Converter.CastToString(adjustmentRow["gcStatusBy"]) != NullDefault.StringDefault && (DateTime)adjustmentRow["gcStatusDate"] != NullDefault.DateTimeDefault)
                                {
                                    p_objDynamicGUI.SetParent("gaSummaryDepositAdjustmentStatus");
                                    // The line reads like "Status By <name> on <date>". The time
                                    // is dropped and the date is formatted with the current
                                    // culture's short date pattern.
                                    result += CreateDynamicTemplate(p_objDynamicGUI, 500, "StatusBy" + Converter.CastToString(adjustmentRow["gcAdjustmentKey"]), "Status By " + adjustmentRow["gcStatusBy"] + " on " + ((DateTime)adjustmentRow["gcStatusDate"]).Date.ToShortDateString());
                                }
                            }
                        }
                        else
                        {
                            // The per-row group area goes under the summary swap area and not
                            // under the status group area, so it renders even when no status was
                            // chosen.
                            p_objDynamicGUI.SetParent(m_SWAP_SUMMARYGroupArea);
                            string strGaDepositAdjStatus = "gaSummaryDepositAdjustmentStatus" + Converter.CastToString(adjustmentRow["gcAdjustmentKey"]);
                            result += CreateDynamicGroupArea(p_objDynamicGUI, strGaDepositAdjStatus, "", "");

                            if (result.IsSuccess)
                            {
                                if (Converter.CastToString(adjustmentRow["gcStatus"]) != NullDefault.StringDefault)
                                {
                                    p_objDynamicGUI.SetParent(strGaDepositAdjStatus);
                                    result += CreateDynamicTemplate(p_objDynamicGUI, 500, "ApprovalStatus" + Converter.CastToString(adjustmentRow["gcAdjustmentKey"]), Converter.CastToString(adjustmentRow["gcStatus"]));
                                }
                            }
                            if (result.IsSuccess)
                            {
                                if (Converter.CastToString(adjustmentRow["gcStatusBy"]) != NullDefault.StringDefault && (DateTime)adjustmentRow["gcStatusDate"] != NullDefault.DateTimeDefault)
                                {
                                    p_objDynamicGUI.SetParent(strGaDepositAdjStatus);
                                    result += CreateDynamicTemplate(p_objDynamicGUI, 500, "StatusBy" + Converter.CastToString(adjustmentRow["gcAdjustmentKey"]), "Status By " + adjustmentRow["gcStatusBy"] + " on " + ((DateTime)adjustmentRow["gcStatusDate"]).Date.ToShortDateString());
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Zeroes the applied amount of each adjustment row that is matched by a deposit
        /// transaction whose payment key is 1. For the credit type it zeroes gcAppliedAmount, and
        /// for any other type it zeroes gcAppliedAdjustmentAmount. The table is changed in place
        /// and the method always returns the success Result it started with. Transactions with any
        /// other payment key leave the rows as they are.
        /// </summary>
        private Result GetAppliedAmountAgainstDepositAdjustment(IDepositTransactionCollection p_objDepositTransactions, DataTable p_dTableDepositAdjustment, string p_strLineItemType)
        {
            Result result = Result.Success;

            foreach (IDepositTransaction objDepositTransaction in p_objDepositTransactions)
            {
                if (result.IsSuccess && objDepositTransaction.Payment.PaymentKey == 1)
                {
                    foreach (DataRow dataRow in p_dTableDepositAdjustment.Rows)
                    {
                        // object.Equals on the boxed cell matches only when the cell and the
                        // transaction's key are equal values of the same type. The break stops at
                        // the first matching row, so rows with a duplicate key after it are left
                        // alone.
                        if (dataRow["gcAdjustmentKey"].Equals(objDepositTransaction.DepositAdjustment.DepositAdjustmentKey))
                        {
                            if (p_strLineItemType.Equals("CreditDepositAdjustmentType"))
                            {
                                dataRow["gcAppliedAmount"] = 0d;
                                break;
                            }
                            else
                            {
                                if (dataRow["gcAdjustmentKey"].Equals(objDepositTransaction.DepositAdjustment.DepositAdjustmentKey))
                                {
                                    dataRow["gcAppliedAdjustmentAmount"] = 0d;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Commits the edits so that every row's state reads Unchanged. Code that later looks
            // at row states or original values sees the zeroed amounts as the baseline.
            p_dTableDepositAdjustment.AcceptChanges();

            return result;
        }

        /// <summary>
        /// Adds one INFORMATION group area and, for each adjustment row, a user-control container
        /// loaded with the credit adjustment swap. The swapped controls are found by their designer
        /// IDs, filled from the row, and then renamed with the row's adjustment key. Renaming them
        /// before the next row is swapped in means no control from this row still carries a
        /// designer ID that the next row's lookup would find.
        /// </summary>
        private Result RenderSummaryCreditDepositAdjustmentInformationSection(DynamicGUI p_objDynamicGUI, DataTable p_dTableDepositAdjustment)
        {
            Result result = Result.Success;

            result += CreateDynamicGroupArea(p_objDynamicGUI, "gaSummaryInformation", "32x32_Bill_Info.gif", "INFORMATION");

            if (result.IsSuccess)
            {
                foreach (DataRow dRow in p_dTableDepositAdjustment.Rows)
                {
                    if (result.IsSuccess)
                    {
                        // SetParent is reset on each pass, because the swap and renaming below
                        // leave the DynamicGUI's parent pointing elsewhere.
                        p_objDynamicGUI.SetParent("gaSummaryInformation");

                        String lstrUserControlContainerId = "uccSummaryCreditDepositAdjustmentDetailInfo" + Converter.CastToString(dRow["gcAdjustmentKey"]);

                        UserControlContainer uccSummaryDepositAdjustmentDetailInfo = new UserControlContainer();
                        uccSummaryDepositAdjustmentDetailInfo.ID = lstrUserControlContainerId;
                        uccSummaryDepositAdjustmentDetailInfo.ResizesToContent = true;
                        uccSummaryDepositAdjustmentDetailInfo.FollowsRightEdge = false;
                        uccSummaryDepositAdjustmentDetailInfo.FollowsBottomEdge = false;
                        uccSummaryDepositAdjustmentDetailInfo.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);

                        // The container has to be added before SwapView runs, because SwapView
                        // targets it by its decorated ID.
                        result += p_objDynamicGUI.AddUserContrlContainer(uccSummaryDepositAdjustmentDetailInfo);

                        // Loads the credit adjustment information .ascx into the container just
                        // added. The FindControl calls below depend on the controls this swap
                        // creates.
                        result += this.SwapView(GetDecoratedName(lstrUserControlContainerId), this.PagePath + "/LineItemInfoviewerSummaryTabCreditAdjustmentInformationSwap.ascx");

                        if (result.IsSuccess)
                        {
                            GroupArea groupAreaInformation = this.FindControl("gaInformationInSummaryTab") as GroupArea;

                            if (groupAreaInformation != null)
                            {
                                // Only the ID changes here. A missing group area is skipped
                                // silently and does not count as a failure.
                                groupAreaInformation.ID = "gaSummaryDepositAdjustmentInformation" + Converter.CastToString(dRow["gcAdjustmentKey"]);
                            }
                        }

                        if (result.IsSuccess)
                        {
                            EditBox ebCreditAmount = this.FindControl("ebCreditAmount") as EditBox;

                            if (ebCreditAmount != null)
                            {
                                ebCreditAmount.Text = Converter.CastToString(dRow["gcCreditAmount"]);
                                // The credit box's new ID uses the prefix ebCreditCharges, which
                                // differs from its designer ID ebCreditAmount.
                                ebCreditAmount.ID = "ebCreditCharges" + Converter.CastToString(dRow["gcAdjustmentKey"]);
                            }
                        }

                        if (result.IsSuccess)
                        {
                            EditBox ebApplied = this.FindControl("ebApplied") as EditBox;

                            if (ebApplied != null)
                            {
                                ebApplied.Text = Converter.CastToString(dRow["gcAppliedAmount"]);
                                ebApplied.ID = "ebApplied" + Converter.CastToString(dRow["gcAdjustmentKey"]);
                            }
                        }

                        if (result.IsSuccess)
                        {
                            EditBox ebRemainingBalance = this.FindControl("ebRemainingBalance") as EditBox;

                            if (ebRemainingBalance != null)
                            {
                                // The remaining balance is the plain sum of the two columns. For
                                // example, credit 100.00 with applied -25.00 shows 75.00. Both
                                // cells are unboxed as decimal, so both must hold decimal values.
                                ebRemainingBalance.Text = Converter.CastToString((decimal)dRow["gcCreditAmount"] + (decimal)dRow["gcAppliedAmount"]);
                                ebRemainingBalance.ID = "ebRemainingBalance" + Converter.CastToString(dRow["gcAdjustmentKey"]);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds an INFORMATION group area and, for each deposit adjustment in the CompList entry
        /// m_DEPOSITADJUSTMENTS, a group area whose ID ends in the adjustment key. That area can
        /// hold up to four lines: who adjusted it, when, the reason, and the comments. Each line
        /// appears only when its source value is not the default. The IsSuccess check at the top of
        /// the loop skips the remaining adjustments after a failure. Failures inside a single
        /// adjustment's lines do not stop the lines that follow them.
        /// </summary>
        private Result RenderLineItemDebitDepositAdjustmentInformationSection(DynamicGUI p_objDynamicGUI)
        {
            Result result = Result.Success;

            result += CreateDynamicGroupArea(p_objDynamicGUI, "gaLineItemTabInformation", "32x32_LineItemInfo2.gif", "INFORMATION");

            if (result.IsSuccess)
            {
                IDepositAdjustmentCollection idepositAdjustmentCollection = this.CompList.GetByID(m_DEPOSITADJUSTMENTS) as IDepositAdjustmentCollection;

                if (idepositAdjustmentCollection != null)
                {
                    foreach (IDepositAdjustment idepositAdjustment in idepositAdjustmentCollection)
                    {
                        if (result.IsSuccess)
                        {
                            p_objDynamicGUI.SetParent("gaLineItemTabInformation");

                            string strGaLineItemInfoAdjustedBy = "gaLineItemTabInformation" + Converter.CastToString(idepositAdjustment.DepositAdjustmentKey);
                            result += CreateDynamicGroupArea(p_objDynamicGUI, strGaLineItemInfoAdjustedBy, "", "");

                            // The line appears only when the first name is set. The last name is
                            // added even if it is empty, which leaves a trailing space.
                            if (idepositAdjustment.AdjustedBy.Contact.Identity.FirstName != NullDefault.StringDefault)
                            {
                                p_objDynamicGUI.SetParent(strGaLineItemInfoAdjustedBy);
                                result += CreateDynamicTemplate(p_objDynamicGUI, 500, "AdjustedBy" + Converter.CastToString(idepositAdjustment.DepositAdjustmentKey), "Adjusted By " + idepositAdjustment.AdjustedBy.Contact.Identity.FirstName + " " + idepositAdjustment.AdjustedBy.Contact.Identity.LastName);
                            }

                            if (idepositAdjustment.AdjustmentDateTime != NullDefault.DateTimeDefault)
                            {
                                p_objDynamicGUI.SetParent(strGaLineItemInfoAdjustedBy);
                                result += CreateDynamicTemplate(p_objDynamicGUI, 500, "AdjustedOn" + Converter.CastToString(idepositAdjustment.DepositAdjustmentKey), "Adjusted On " + idepositAdjustment.AdjustmentDateTime.Date.ToShortDateString());
                            }

                            // The check is on the reason code, but the text shown is the reason's
                            // description.
                            if (idepositAdjustment.Reason.Code != NullDefault.StringDefault)
                            {
                                p_objDynamicGUI.SetParent(strGaLineItemInfoAdjustedBy);
                                result += CreateDynamicTemplate(p_objDynamicGUI, 500, "AdjustmentReason" + Converter.CastToString(idepositAdjustment.DepositAdjustmentKey), "Adjustment Reason " + idepositAdjustment.Reason.Description);
                            }

                            if (idepositAdjustment.Comments.Text != NullDefault.StringDefault)
                            {
                                p_objDynamicGUI.SetParent(strGaLineItemInfoAdjustedBy);
                                // This writes only the heading "Comments". The comment text goes
                                // into the text template and label added next.
                                result += CreateDynamicTemplate(p_objDynamicGUI, 500, "Comments" + Converter.CastToString(idepositAdjustment.DepositAdjustmentKey), "Comments");
                                p_objDynamicGUI.SetParent(strGaLineItemInfoAdjustedBy);
                                // The comment is HTML-encoded and then prefixed with two
                                // non-breaking spaces. It is shown 300 pixels wide at the first
                                // indent level.
                                p_objDynamicGUI.AddTextTemplateAndLabel("ttDepositAdjustmentComment" + Converter.CastToString(idepositAdjustment.DepositAdjustmentKey), "lblDepositAdjustmentComment" + Converter.CastToString(idepositAdjustment.DepositAdjustmentKey), "&nbsp;&nbsp;" + HttpUtility.HtmlEncode(idepositAdjustment.Comments.Text), 300, DynamicGUI.ControlIndentation.INDENT_ONE);
                                // The label was just added under this key. Turning on inner HTML
                                // lets the leading &nbsp; render as spaces, while the comment text
                                // itself stays encoded above.
                                Welririx.UI.Web.Controls.Label lblDepositAdjustmentComment = this.FindControl("lblDepositAdjustmentComment" + Converter.CastToString(idepositAdjustment.DepositAdjustmentKey)) as Welririx.UI.Web.Controls.Label;
                                lblDepositAdjustmentComment.SetInnerHtml = true;
                            }
                        }
                    }
                }
                else
                {
                    // A missing collection is reported as a NULLComponent error, and no
                    // per-adjustment details are shown.
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL Deposit Adjustment Collection object in RenderLineItemDebitDepositAdjustmentInformationSection().");
                }
            }
            return result;
        }
        #endregion

        #region #LineItem Tab - CrDr Adjustments
        /// <summary>
        /// Loads the details of the given deposit adjustment keys into a five-column table, zeroes
        /// applied amounts through GetAppliedAmountAgainstDepositAdjustment, and binds the table to
        /// the designer grid grdAdjustment. If the load returns no rows past the check below, the
        /// grid is left unbound and no error is added.
        /// </summary>
        private Result PopulateCreditDepositAdjustmentGrid(ArrayList p_depositAdjustmentKeys, string p_lineItemType)
        {
            Result result = Result.Success;

            // The line item comes from CompList under "LineItem" and is used only when the load
            // returns rows. Its DepositTransactions drive the zeroing step.
            ILineItem iLineItem = base.CompList.GetByID("LineItem") as ILineItem;

            //create a collection of deposition adjustments
            IDepositAdjustmentCollection depositAdjustments = this.NewComponent(m_DEPOSITADJUSTMENTSMoniker, base.CurrentUser) as IDepositAdjustmentCollection;
                       
            if (depositAdjustments != null)
            {
                DataTable dtDepositAdjustments = new DataTable();

                //Setup DataTable to store Adjustments load from DB.           
                dtDepositAdjustments.Columns.Add("gcAdjustmentKey", typeof(Int32));
                // The column names and types here must match what LoadDepositAdjustmentDetails
                // writes and what the grid's columns bind to.
                dtDepositAdjustments.Columns.Add("gcCreditAmount", typeof(decimal));
                dtDepositAdjustments.Columns.Add("gcAppliedAdjustmentAmount", typeof(decimal));
                dtDepositAdjustments.Columns.Add("gcReason", typeof(string));
                dtDepositAdjustments.Columns.Add("gcAdjustmentType", typeof(string));

                // The table is passed by ref and filled by the collection. If the load fails, a
                // FAILEDOperation error is added on top of the load's own Result.
                result += depositAdjustments.LoadDepositAdjustmentDetails(p_depositAdjustmentKeys, ref dtDepositAdjustments);

                if (result.IsSuccess)
                {
                    // The row count is compared with NullDefault.IntDefault, so only a table with
                    // more rows than that value goes on to zeroing and binding.
                    if (dtDepositAdjustments.Rows.Count > NullDefault.IntDefault)
                    {
                        result += GetAppliedAmountAgainstDepositAdjustment(iLineItem.DepositTransactions, dtDepositAdjustments, p_lineItemType);

                        if (result.IsSuccess)
                        {
                            //Specify the name of the grid in designer.
                            Grid adjustmentGrid = (Grid)this.FindControl("grdAdjustment");
                            if (adjustmentGrid != null)
                            {
                                // AddData is given the table after AcceptChanges has run, so the
                                // grid receives the zeroed amounts.
                                adjustmentGrid.AddData(dtDepositAdjustments);
                            }
                            else
                            {
                                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, " Adjustment Grid Not found in PopulateCreditDepositAdjustmentGrid()");
                            }
                        }
                        else
                        {
                            result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "GetAppliedAmountAgainstDepositAdjustment method has failed in PopulateCreditDepositAdjustmentGrid()");
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "LoadAdjustmentDetails method has failed in PopulateCreditDepositAdjustmentGrid()");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Deposit Adjustment Object in PopulateCreditDepositAdjustmentGrid()");
            }
            return result;
        }
        #endregion        

        #region #LineItem Tab - Penalty Assessments Section
        /// <summary>
        /// Writes into gaSummaryOtherInformation, which must already exist under the DynamicGUI.
        /// The affected line item count is always shown. After it come notes on the bill type
        /// settings, each shown only when its flag is set or its amount is above
        /// NullDefault.DecimalDefault.
        /// </summary>
        private Result RenderSummaryOtherPenaltyDetails(DynamicGUI p_objDynamicGUI, ILineItem p_objLineItem, int p_iNoOfAffectedLineItems)
        {
            Result result = Result.Success;

            p_objDynamicGUI.SetParent("gaSummaryOtherInformation");
            // The count is inserted as given. For example, 3 gives "Affected 3 Line Items", and 1
            // still reads "Line Items".
            result += CreateDynamicTemplate(p_objDynamicGUI, 500, "AffectedLineItems", "Affected " + p_iNoOfAffectedLineItems + " Line Items");

            if (p_objLineItem.Bill.BillType.IsPenaltyPenalized)
            {
                p_objDynamicGUI.SetParent("gaSummaryOtherInformation");
                result += CreateDynamicTemplate(p_objDynamicGUI, 600, "PenaltyPenalizedSummary", "Penalty Charges were included in the Line Item Amount to be penalized");
            }

            if (p_objLineItem.Bill.BillType.IsPenalizeAll)
            {
                p_objDynamicGUI.SetParent("gaSummaryOtherInformation");
                result += CreateDynamicTemplate(p_objDynamicGUI, 600, "PenalizedAllSummary", "Partial payments to penalized line items were not considered");
            }

            if (p_objLineItem.Bill.BillType.MinChargeAmount > NullDefault.DecimalDefault)
            {
                p_objDynamicGUI.SetParent("gaSummaryOtherInformation");
                // The amount is formatted as currency for the current culture. For example, 5
                // gives "less than $5.00" under an en-US culture.
                result += CreateDynamicTemplate(p_objDynamicGUI, 600, "MinimunChargeAmount", "All Line Items with Line Item Amount less than " + p_objLineItem.Bill.BillType.MinChargeAmount.ToString("C") + " were not penalized");
            }

            if (p_objLineItem.Bill.BillType.BillMinimum > NullDefault.DecimalDefault)
            {
                p_objDynamicGUI.SetParent("gaSummaryOtherInformation");
                // "c" and "C" are the same currency format specifier, so the minimum and maximum
                // are formatted like the minimum charge.
                result += CreateDynamicTemplate(p_objDynamicGUI, 600, "BillMinimunSummary", "BillType Minimum " + p_objLineItem.Bill.BillType.BillMinimum.ToString("c"));
            }

            if (p_objLineItem.Bill.BillType.BillMaximum > NullDefault.DecimalDefault)
            {
                p_objDynamicGUI.SetParent("gaSummaryOtherInformation");
                result += CreateDynamicTemplate(p_objDynamicGUI, 600, "BillMaximumSummary", "BillType Maximum " + p_objLineItem.Bill.BillType.BillMaximum.ToString("c"));
            }

            return result;
        }

        /// <summary>
        /// Reads the penalty transaction DataSet from the DataSetPager in state, then lists the
        /// total penalty charged to each line item. Each item gets a bullet template holding an
        /// amount label and a clickable line item label. It then gathers the distinct payment keys
        /// and renders the payments grid for them. Any exception is turned into a FAILEDOperation
        /// error carrying the exception message. That includes the NullReferenceException thrown
        /// when the state value is missing.
        /// </summary>
        private Result RenderLineItemPenaltyDetails(DynamicGUI p_dynamicGUI)
        {
            Result result = Result.Success;

            try
            {
                DataSet penaltyTransactions = ((DataSetPager)this.GetStateValue(m_SVPENALTYTRANSACTIONS)).DataSet;

                if (penaltyTransactions != null)
                {
                    p_dynamicGUI.SetParent("gaLineItemTabInformation");

                    // ToTable(true, ...) returns the distinct LineItemKey and LineItem pairs, so a
                    // line item with many transactions gets one bullet.
                    DataTable dtPenaltyLineItem = penaltyTransactions.Tables[0].DefaultView.ToTable(true, "LineItemKey", "LineItem");

                    foreach (DataRow refRow in dtPenaltyLineItem.Rows)
                    {
                        // Only keys greater than 1 are listed. Keys of 0 or 1 are skipped.
                        if (Converter.CastToLong(refRow["LineItemKey"]) > 1)
                        {
                            // Sums TRANAMT over the rows of this line item whose TRANSACTIONTYPE
                            // is 3.
                            object objTotalPenaltyAmount = penaltyTransactions.Tables[0].Compute("Sum(TRANAMT)", "LINEITEMKEY = " + Converter.CastToInt(refRow["LineItemKey"]) + "AND TRANSACTIONTYPE =" + 3);

                            if (objTotalPenaltyAmount != null)
                            {
                                p_dynamicGUI.SetParent("gaLineItemTabInformation");

                                string strTotalPenaltyAmount = Converter.ConvertToDecimal(objTotalPenaltyAmount).ToString("C") + " Charged to ";

                                // The two labels added under this template fill its two "{0} {1}"
                                // places: first the amount text, then the line item name.
                                result += p_dynamicGUI.AddTextTemplate("ttPenaltyLineItem" + Converter.CastToLong(refRow["LineItemKey"]), "{0} {1}", 500, true, "BulletImage.gif");

                                p_dynamicGUI.SetParent("ttPenaltyLineItem" + Converter.CastToLong(refRow["LineItemKey"]));

                                // The two label IDs differ only in "#" and "#_" before the key.
                                // This keeps them distinct from each other for the same line item.
                                result += p_dynamicGUI.AddLabel("lblPenaltyLineItem#" + Converter.CastToLong(refRow["LineItemKey"]), "&nbsp;&nbsp;" + strTotalPenaltyAmount, NullDefault.StringDefault, true);

                                // The line item name label is the one wired to the OnClickLineItem
                                // handler. The amount label has no handler.
                                result += p_dynamicGUI.AddLabel("lblPenaltyLineItemCode#_" + Converter.CastToLong(refRow["LineItemKey"]), "  " + Converter.CastToString(refRow["LineItem"]), "OnClickLineItem", true);
                            }
                        }
                    }

                    // Group Area for the Payments - Just using it as a reference to render the grid          
                    {
                        // Distinct PAYKEY values give each payment once, however many transactions
                        // refer to it.
                        DataTable dtPenaltyLineItemPayment = penaltyTransactions.Tables[0].DefaultView.ToTable(true, "PAYKEY");
                        {
                            ArrayList keys = new ArrayList();
                            foreach (DataRow refRow in dtPenaltyLineItemPayment.Rows)
                            {
                                // As with line item keys, payment keys of 1 or less are left out.
                                if (Converter.CastToInt(refRow["PAYKEY"]) > 1)
                                {
                                    keys.Add(Converter.CastToInt(refRow["PAYKEY"]));
                                }
                            }
                            // The payments grid is rendered under the line item swap area, outside
                            // gaLineItemTabInformation. The key list may be empty and is still
                            // passed on.
                            p_dynamicGUI.SetParent(m_SWAP_LINEITEMGroupArea);
                            result += RenderLineItemPaymentsGridSection(p_dynamicGUI, keys);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, ex.Message);
            }
            return result;
        }
        #endregion

        #region #Line Item Tab - Penalty Details Grid 
        /// <summary>
        /// Loads the refund items of the current line item and adds one bullet line per refund
        /// under gaLineItemTabInformation, which must already exist. A refund tied to an adjustment
        /// key above 1 shows "refunded for adjustment" with the adjustment type code, and that code
        /// opens the adjustment infoviewer. Otherwise, a refund tied to a payment key above 1 shows
        /// "refunded for overpayment" with the batch number and trace number, and that text opens
        /// the payment infoviewer. A refund matching neither case adds nothing.
        /// </summary>
        private Result RenderLineItemRefundDetails(DynamicGUI dynamicGUI)
        {
            Result result = Result.Success;

            ILineItem lineItem = base.CompList.GetByID("LineItem") as ILineItem;

            IRefundItemCollection refundItems = ServerApplication.NewComponent<IRefundItemCollection>(base.CurrentUser);
            if (refundItems != null)
            {
                // The line item key comes from the "LineItem" component in CompList, so that
                // component must be present before this runs.
                refundItems.LoadRefundItems(lineItem.LineItemKey);

                if (refundItems.Count > 0)
                {

                    foreach (IRefundItem refundItem in refundItems)
                    {
                        // The adjustment check comes first, so a refund that has both an
                        // adjustment key and a payment key above 1 is shown only as an adjustment
                        // refund.
                        if (refundItem.Adjustment.AdjustmentKey > 1)
                        {
                            dynamicGUI.SetParent("gaLineItemTabInformation");

                            string strRefundAmount = Converter.ConvertToDecimal(refundItem.Amount).ToString("C") + " refunded for adjustment ";

                            // Control IDs use the adjustment key, so two refunds against the same
                            // adjustment would produce the same IDs.
                            result += dynamicGUI.AddTextTemplate("ttRefundAdjustment" + refundItem.Adjustment.AdjustmentKey.ToString(), "{0} {1}", 500, true, "BulletImage.gif");

                            dynamicGUI.SetParent("ttRefundAdjustment" + refundItem.Adjustment.AdjustmentKey.ToString());

                            result += dynamicGUI.AddLabel("lblRefundAdjustment" + refundItem.Adjustment.AdjustmentKey.ToString(), "&nbsp;&nbsp;" + strRefundAmount, NullDefault.StringDefault, true);

                            result += dynamicGUI.AddLabel("lblRefundAdjustmentKey_" + refundItem.Adjustment.AdjustmentKey.ToString(), "  " + refundItem.Adjustment.AdjustmentTypeSetup.Code, "OnClickAdjustmentInfoviewer", true);
                        }
                        else if (refundItem.Payment.PaymentKey > 1)
                        {
                            dynamicGUI.SetParent("gaLineItemTabInformation");

                            string strRefundAmount = Converter.ConvertToDecimal(refundItem.Amount).ToString("C") + " refunded for overpayment ";

                            result += dynamicGUI.AddTextTemplate("ttRefundOverpayment" + refundItem.Payment.PaymentKey.ToString(), "{0} {1}", 500, true, "BulletImage.gif");

                            dynamicGUI.SetParent("ttRefundOverpayment" + refundItem.Payment.PaymentKey.ToString());

                            result += dynamicGUI.AddLabel("lblRefundOverpayment" + refundItem.Payment.PaymentKey.ToString(), "&nbsp;&nbsp;" + strRefundAmount, NullDefault.StringDefault, true);

                            // The label text is the batch number, a "#" padded with non-breaking
                            // spaces, and the trace number.
                            result += dynamicGUI.AddLabel("lblRefundOverpaymentKey_" + refundItem.Payment.PaymentKey.ToString(), "&nbsp;" + refundItem.Payment.PaymentBatch.Number + "&nbsp;&nbsp;#&nbsp;&nbsp;" + refundItem.Payment.TraceNumber.ToString(), "OnClickPaymentInfoviewer", true);
                        }
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Component RefundItem collection is null in RenderLineItemRefundDetails()");
            }

            return result;
        }

        /// <summary>
        /// Finds the penalty swap group area and builds a new DynamicGUI over it. Inside it adds an
        /// INFORMATION group area with a summary template, then renders the penalty table for each
        /// distinct line item key from the state DataSet. At the end it adds a right-justified
        /// "Total Amount" label that sums every TRANSACTIONTYPE 3 row. The label is added even when
        /// the rendering or the sum failed, and in that case it shows NullDefault.DecimalDefault as
        /// currency.
        /// </summary>
        private Result RenderPenaltyTableTab()
        {
            Result result = Result.Success;

            GroupArea groupArea = this.FindControl(m_SWAP_PENALTYGroupArea) as GroupArea;
            if (groupArea != null)
            {
                DynamicGUI dynamicGUI = new DynamicGUI(groupArea);

                // Get the underlying collection
                ILineItemPenaltyCollection objPenaltiesCollection = this.NewComponent(m_LINEITEMPENALTYSMoniker, base.CurrentUser) as ILineItemPenaltyCollection;

                if ((dynamicGUI != null) && (objPenaltiesCollection != null))
                {
                    dynamicGUI.SetParent(m_SWAP_PENALTYGroupArea);
                    decimal decTotalPenaltyAmount = NullDefault.DecimalDefault;

                    result += CreateDynamicGroupArea(dynamicGUI, "gaPenaltyTabInformation", "32x32_LineItemInfo2.gif", "INFORMATION");

                    if (result.IsSuccess)
                    {
                        dynamicGUI.SetParent("gaPenaltyTabInformation");

                        // The template is created before the try block, so the total label added
                        // after the catch always has a parent.
                        result += dynamicGUI.AddTextTemplate("ttPenaltyAmountSummary", "{0}", 500, true);

                        try
                        {
                            DataSet penaltyTransactions = ((DataSetPager)this.GetStateValue(m_SVPENALTYTRANSACTIONS)).DataSet;
                            if (penaltyTransactions != null)
                            {
                                // One distinct LineItemKey column is enough here, because
                                // RenderPenaltyTableInformation works from the keys.
                                DataTable dtPenaltyLineItem = penaltyTransactions.Tables[0].DefaultView.ToTable(true, "LineItemKey");

                                result += RenderPenaltyTableInformation(dynamicGUI, objPenaltiesCollection, dtPenaltyLineItem);

                                if (result.IsSuccess)
                                {
                                    // The total is computed only after the table renders without
                                    // errors. If no row has TRANSACTIONTYPE 3, Compute returns
                                    // DBNull and the decimal cast throws, so the catch below
                                    // records the error and the total keeps its default. For
                                    // example, rows of 10.00 and 2.50 give "Total Amount $12.50".
                                    decTotalPenaltyAmount = (decimal)penaltyTransactions.Tables[0].Compute("Sum(TRANAMT)", "TRANSACTIONTYPE =" + 3);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, ex.Message);
                        }

                        dynamicGUI.SetParent("ttPenaltyAmountSummary");
                        // The label goes on the same line as the template and is justified to the
                        // right.
                        result += dynamicGUI.AddLabel("lblPenaltyAmountSummary", "&nbsp;&nbsp;Total Amount " + decTotalPenaltyAmount.ToString("C"), "", true, DynamicGUI.ControlAlignment.SAME_LINE_RIGHT_JUSTIFIED, false);
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Group Area not Found  in RenderPenaltyTableTab().");
            }
            return result;
        }
        #endregion

        #region Layout Controls for PenaltyStage

        /// <summary>
        /// Adds a group area and a user-control container, both keyed by the line item key, under
        /// whatever parent the caller set. It loads the penalty stage grid swap into the container,
        /// renames the grid with the key, and binds the given table to it. When p_bShowDailyNumber
        /// is false, the gcDailyNumber column is hidden before the data is added. Calling it twice
        /// for the same key would create duplicate control IDs.
        /// </summary>
        private Result RenderPenaltyStageDetails(DynamicGUI p_objDynamicGUI, 
                                                        long p_iLineItemKey, 
                                                        DataTable p_dTablePenaltyStage, 
                                                        bool p_bShowDailyNumber)
        {
            Result result = Result.Success;

            // Summary Tab
            result += CreateDynamicGroupArea(p_objDynamicGUI, "gaSummaryPenaltyStage" + p_iLineItemKey, "", "");

            // The container goes inside the group area just created. This must happen after
            // CreateDynamicGroupArea so the parent exists.
            p_objDynamicGUI.SetParent("gaSummaryPenaltyStage" + p_iLineItemKey);
            UserControlContainer control = new UserControlContainer();
            control.ID = "uccPenaltyStage" + p_iLineItemKey;
            control.ResizesToContent = true;
            control.FollowsBottomEdge = false;
            control.FollowsRightEdge = false;
            control.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);
            result += p_objDynamicGUI.AddUserContrlContainer(control);

            // SwapView targets the container by its decorated ID, so the container must be added
            // first. The grid lookup below finds the grid this swap creates.
            result += this.SwapView(GetDecoratedName("uccPenaltyStage" + p_iLineItemKey), this.PagePath + "/LineItemInfoviewerPenaltyStageGridSwap.ascx");

            Grid objPenaltyStageGrid = this.FindControl("grdPenaltyStage") as Grid;

            if (objPenaltyStageGrid != null)
            {
                // Renaming the grid before binding means a later call for another line item finds
                // that call's own freshly swapped grid under the designer ID.
                objPenaltyStageGrid.ID = "grdPenaltyStage" + p_iLineItemKey;
                if (!p_bShowDailyNumber)
                {
                    // The column is looked up by name, so the swap's grid must define a column
                    // named gcDailyNumber.
                    objPenaltyStageGrid.Columns["gcDailyNumber"].Visible = false;
                }
                objPenaltyStageGrid.AddData(p_dTablePenaltyStage);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Penalty Stage Grid Not found in RenderPenaltyStageDetails()");
            }

            return result;
        }

        #endregion
    }
}
