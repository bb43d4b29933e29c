/*
 * Renders the rate-calculation tooltip and the summary-tab sections of a line item viewer, and
 * loads the payment and one-off charge details those sections need. The tooltip text comes from a
 * depth-first walk of a line item's rates, where each rate's children are found through their rate
 * table detail's Branch key. The rendering methods build nested controls through a shared
 * DynamicGUI, always calling SetParent before each AddTextTemplate, AddLabel or group area call so
 * the new control lands in the right container. After a SwapView loads a user control, FindControl
 * is used to fill it. Data comes from components in CompList ("LineItem", m_PAYMENTS,
 * m_ONEOFFCHARGES) and from adjustment DataTables. Every method returns a Core.Result built with
 * +=, so errors from later steps are collected rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.FOC;
using Welririx.Key;
using Welririx.UI.Web.Controls;
using Welririx.Resources.RateTable;
using Welririx.Resources.TaxTable;
using Welririx.CDR;
using Welririx.Core.Business;
using Welririx.Notification;
using Welririx.Security.Authorization;

namespace Welririx.Billing
{
    /// <summary>
    /// Extended Applet for Business logic on this page.
    /// </summary>
    public partial class ManageLineItemInfoviewerApplet : Welririx.UI.Web.InfoViewerApplet
    {
        #region Addition for advance adjustment
        /// <summary>
        /// Appends the parent value operator and amount of each child rate to the calculation tooltip
        /// </summary>
        /// <param name="lineItem">The line item containing the calculation chain</param>
        /// <param name="parentRate">The parent rate which children to look for</param>
        /// <param name="calculationToolTip">The calculation tooltip string builder</param>
        /// <returns>The result object</returns>
        private Core.Result ProcessParentRate(ILineItem lineItem, ILineItemRate parentRate, ref StringBuilder calculationToolTip)
        {
            // Starts as Success and collects the results of the recursive calls for every child,
            // so a failure deep in the chain reaches the caller.
            Core.Result result = Core.Result.Success;
            // A rate is a child of parentRate when its rate table detail's Branch points at
            // parentRate's detail key. The list is built once from all the line item's rates
            // before the loop.
            List<ILineItemRate> childRates = lineItem.LineItemRates.Cast<ILineItemRate>().Where(x => x.CalculationDetail.RateTableDetail.Branch.RateTableDetailKey == parentRate.CalculationDetail.RateTableDetail.RateTableDetailKey).ToList();

            foreach (ILineItemRate childRate in childRates)
            {
                // Each child adds its operator and then its amount. For example, a child with
                // Multiplied and a full amount of 2 appends " * 2".
                calculationToolTip.Append(GetParentValueType(childRate));
                // The prorated amount is shown only when it is above NullDefault.IntDefault.
                // Otherwise the full amount is shown.
                if (childRate.CalculationDetail.ProratedAmount > NullDefault.IntDefault)
                    calculationToolTip.Append(Converter.CastToString(childRate.CalculationDetail.ProratedAmount));
                else
                    calculationToolTip.Append(Converter.CastToString(childRate.CalculationDetail.FullAmount));


                // Recursing here appends a child's own children right after it and before its next
                // sibling. The walk stops at rates that no other rate names as their Branch.
                result += ProcessParentRate(lineItem, childRate, ref calculationToolTip);
            }

            return result;
        }

        /// <summary>
        /// Builds one group area describing how a single calculation table changed the final
        /// charge. lineCount is added to every control name so that several tables rendered on the
        /// same page get distinct names.
        /// </summary>
        private Core.Result RenderTableCalculationDetail(GroupArea outerGroupArea, DynamicGUI dynamicGUI, Resources.RateTable.ICalculationTable calcTable, int lineCount)
        {
            Result result = Result.Success;
            // The title is filled with the table's rate code and its effective date in the
            // system's short date format.
            string innerGroupAreaTitle = base.LoadLocalString("RateTableFinalCalculationTitle",
                calcTable.RateTable.RateCode.RateCode,
                ServerApplication.SysConfig.FormatToShortDateString(calcTable.RateTable.EffectiveDate));
            string innerGroupAreaName = "innerGroupArea" + lineCount;
            // Plain assignment is used here. This loses nothing because result is still Success at
            // this point, and each later step adds to it with +=.
            result = CreateDynamicGroupArea(dynamicGUI, innerGroupAreaName, "32x32_RateTableDetail.gif", innerGroupAreaTitle);

            // Set by each adjustment line that is rendered. If it is still false at the end, a
            // single "no processing" line is shown instead.
            bool bFormulaUsed = false;
            // The formula line comes either before prorating, maximum and minimum (here) or after
            // them (below), depending on FormulaLast. The two conditions exclude each other, and
            // the fallback runs only when nothing was rendered, so "ttFormula" + lineCount is
            // created at most once.
            if (calcTable.FormulaUsed && !calcTable.FormulaLast)
            {
                dynamicGUI.SetParent(innerGroupAreaName);
                // Every line follows the same steps: add a one-placeholder template 500 wide under
                // the group area, make the template the parent, then fill it with a label.
                result += dynamicGUI.AddTextTemplate("ttFormula" + lineCount, "{0}", 500, true);
                dynamicGUI.SetParent("ttFormula" + lineCount);
                // Formula input and output are shown with two decimals; for example, 12.5 becomes
                // "12.50".
                string lblFormulaText = base.LoadLocalString("FormulaFinalCharge", calcTable.FormulaName, calcTable.FormulaInput.ToString("0.00"), calcTable.FormulaOutput.ToString("0.00"));
                result += dynamicGUI.AddLabel("lblFormula" + lineCount, lblFormulaText);
                bFormulaUsed = true;
            }

            if (calcTable.Prorated)
            {
                dynamicGUI.SetParent(innerGroupAreaName);
                result += dynamicGUI.AddTextTemplate("ttProrating" + lineCount, "{0}", 500, true);
                dynamicGUI.SetParent("ttProrating" + lineCount);
                // Shows usage days against cycle days, for example 15 of 30, as the basis of the
                // proration.
                string lblProratingText = base.LoadLocalString("ProratedFinalCharge", calcTable.UsageDays.ToString(), calcTable.CycleDays.ToString());
                result += dynamicGUI.AddLabel("lblProrating" + lineCount, lblProratingText);
                bFormulaUsed = true;
            }

            // When both apply, the maximum line is always shown before the minimum line.
            if (calcTable.MaximumUsed)
            {
                dynamicGUI.SetParent(innerGroupAreaName);
                result += dynamicGUI.AddTextTemplate("ttMaximum" + lineCount, "{0}", 500, true);
                dynamicGUI.SetParent("ttMaximum" + lineCount);
                // The cap is shown with two decimals, in the same way as the formula values.
                string lblMaximumText = base.LoadLocalString("MaximumFinalCharge", calcTable.MaximumCharge.ToString("0.00"));
                result += dynamicGUI.AddLabel("lblMaximum" + lineCount, lblMaximumText);
                bFormulaUsed = true;
            }

            if (calcTable.MinimumUsed)
            {
                dynamicGUI.SetParent(innerGroupAreaName);
                result += dynamicGUI.AddTextTemplate("ttMinimum" + lineCount, "{0}", 500, true);
                dynamicGUI.SetParent("ttMinimum" + lineCount);
                string lblMinimumText = base.LoadLocalString("MinimumFinalCharge", calcTable.MinimumCharge.ToString("0.00"));
                result += dynamicGUI.AddLabel("lblMinimum" + lineCount, lblMinimumText);
                bFormulaUsed = true;
            }

            // Same rendering as the first formula branch, but placed after the other adjustment
            // lines because FormulaLast is set.
            if (calcTable.FormulaUsed && calcTable.FormulaLast)
            {
                dynamicGUI.SetParent(innerGroupAreaName);
                result += dynamicGUI.AddTextTemplate("ttFormula" + lineCount, "{0}", 500, true);
                dynamicGUI.SetParent("ttFormula" + lineCount);
                string lblFormulaText = base.LoadLocalString("FormulaFinalCharge", calcTable.FormulaName, calcTable.FormulaInput.ToString("0.00"), calcTable.FormulaOutput.ToString("0.00"));
                result += dynamicGUI.AddLabel("lblFormula" + lineCount, lblFormulaText);
                bFormulaUsed = true;
            }

            // Reached only when no formula, proration, maximum or minimum applied. It reuses the
            // "ttFormula" name, which is free in that case.
            if (!bFormulaUsed)
            {
                dynamicGUI.SetParent(innerGroupAreaName);
                result += dynamicGUI.AddTextTemplate("ttFormula" + lineCount, "{0}", 500, true);
                dynamicGUI.SetParent("ttFormula" + lineCount);
                result += dynamicGUI.AddLabel("lblFormula" + lineCount, base.LoadLocalString("NoTableProcessing"));
                bFormulaUsed = true;
            }

            return result;
        }

        /// <summary>
        /// Maps the detail's ParentValue to the operator text used in the tooltip. Every operator
        /// is padded with spaces, and any value not listed here is shown as " + ".
        /// </summary>
        private string GetParentValueType(ILineItemRate p_lineItemRate)
        {
            string strValueAction = NullDefault.StringDefault;

            switch (p_lineItemRate.CalculationDetail.RateTableDetail.ParentValue)
            {
                case RateDetailParentValue.Divided:
                    strValueAction = " / ";
                    break;
                case RateDetailParentValue.Multiplied:
                    strValueAction = " * ";
                    break;
                case RateDetailParentValue.Subtracted:
                    strValueAction = " - ";
                    break;
                case RateDetailParentValue.Percent:
                    strValueAction = " % ";
                    break;
                default:
                    strValueAction = " + ";
                    break;
            }
            return strValueAction;
        }

        #endregion

        #region Addition for payment summary
        /// <summary>
        /// Loads full payment details for the payment keys of the current line item into the
        /// m_PAYMENTS component.
        /// </summary>
        private Core.Result GetPaymentDetails()
        {
            Result result = Result.Success;

            ILineItem lineItem = CompList.GetByID("LineItem") as ILineItem;
            ArrayList paymentKeys;
            // Fills paymentKeys. The later checks read it only when this call succeeds.
            result += lineItem.GetPayKey(out paymentKeys);

            if (result.IsSuccess)
            {
                // With no payment keys, nothing is loaded and the method returns Success.
                if (paymentKeys.Count > NullDefault.IntDefault)
                {
                    IPaymentCollection payments = CompList.GetByID(m_PAYMENTS) as IPaymentCollection;
                    if (payments != null)
                    {
                        // The keys are passed with NullDefault.StringDefault as the second
                        // argument.
                        result += payments.LoadPaymentDetails(paymentKeys, NullDefault.StringDefault);
                    }
                    else
                    {
                        // A missing payment component is reported as an error Result rather than
                        // an exception.
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL Payment Component in GetPaymentDetails().");
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, " Not able to allocate memory to Account Activity Collection object in GetPaymentDetails().");
            }
            return result;
        }
        #endregion

        #region CR11345 - offline adjustment status and information
        /// <summary>
        /// Renders Adjustment Summary (Status) section for Credit adjustment and Debit-Only adjustment.
        /// </summary>
        /// <param name="p_objDynamicGUI">DynamicGUI object</param>
        /// <param name="p_strLineItemType">Line Item Type for this adjustment</param>
        /// <param name="p_dTableAdjustment">Adjustment information DataTable</param>
        /// <returns>Result</returns>
        private Core.Result RenderSummaryAdjustmentStatusSection(DynamicGUI p_objDynamicGUI, string p_strLineItemType, DataTable p_dTableAdjustment)
        {
            // The overall status depends on whether any row is unpaid and on the line item type.
            // An empty status means no STATUS area is created.
            Result result = Result.Success;
            string sProcessingStatus = NullDefault.StringDefault;
            DataRow[] unpaidRows;
            // DataTable.Select applies the filter expression and returns every row whose
            // gcIsFullyPaid column is 'N'.
            unpaidRows = p_dTableAdjustment.Select("gcIsFullyPaid = 'N'");
            // No unpaid rows, including an empty table, gives "Applied" for credit adjustments and
            // "Paid" for any other type. When some rows are unpaid, only debit adjustments get
            // "Unpaid". For example, a credit adjustment with one unpaid row gets no status and no
            // STATUS area.
            if (unpaidRows.Length <= 0)
            {
                if (p_strLineItemType.Equals("CreditAdjustmentType"))
                    sProcessingStatus = "Applied";
                else
                    sProcessingStatus = "Paid";
            }
            else
            {
                if (p_strLineItemType.Equals("DebitAdjustmentType"))
                    sProcessingStatus = "Unpaid";
            }

            if (result.IsSuccess)
            {
                // The STATUS group area is created only when a status was chosen. Without it, and in
                // the multi-row branch, each row builds its own area, so it does not depend on this one.
                if (sProcessingStatus != NullDefault.StringDefault)
                {
                    result += CreateDynamicGroupArea(p_objDynamicGUI, "gaSummaryAdjustmentStatus", "32x32_PaymentStatus.gif", "STATUS");
                    p_objDynamicGUI.SetParent("gaSummaryAdjustmentStatus");
                    result += CreateDynamicTemplate(p_objDynamicGUI, 500, "StatusTemplate", sProcessingStatus);
                }

                // Each adjustment row adds its own approval status and "status by" lines. Where
                // those lines go depends on the single-row check below.
                foreach (DataRow adjustmentRow in p_dTableAdjustment.Rows)
                {
                    // Once any step has failed, the remaining rows are skipped.
                    if (result.IsSuccess)
                    {
                        // With a single adjustment row and a chosen status, its status lines go
                        // straight into the shared "gaSummaryAdjustmentStatus" area, so no extra
                        // group area is created for it.
                        if (p_dTableAdjustment.Rows.Count == 1 && sProcessingStatus != NullDefault.StringDefault) // do not need to create another group area
                        {
                            // The approval status line appears only when gcStatus converts to a
                            // non-empty string.
                            if (result.IsSuccess && Converter.CastToString(adjustmentRow["gcStatus"]) != NullDefault.StringDefault)
                            {
                                p_objDynamicGUI.SetParent("gaSummaryAdjustmentStatus");
                                result += CreateDynamicTemplate(p_objDynamicGUI, 500, "ApprovalStatus" + Converter.CastToString(adjustmentRow["gcAdjustmentKey"]),
                                                    Converter.CastToString(adjustmentRow["gcStatus"]));
                            }

                            // The "status by" line needs both a user and a date different from the
                            // defaults. The date column must hold a DateTime for this cast to
                            // work.
                            if (result.IsSuccess && Converter.CastToString(adjustmentRow["gcStatusBy"]) != NullDefault.StringDefault
                                && (DateTime)adjustmentRow["gcStatusDate"] != NullDefault.DateTimeDefault)
                            {
                                p_objDynamicGUI.SetParent("gaSummaryAdjustmentStatus");
                                // Only the date part is shown, in the current culture's short date
                                // format.
                                result += CreateDynamicTemplate(p_objDynamicGUI, 500, "StatusBy" + Converter.CastToString(adjustmentRow["gcAdjustmentKey"]),
                                                    "Status By " + adjustmentRow["gcStatusBy"] + " on " + ((DateTime)adjustmentRow["gcStatusDate"]).Date.ToShortDateString());
                            }
                        }
                        else
                        {
                            // Otherwise each adjustment gets its own untitled group area
                            // under the swap summary area. The area name carries the adjustment
                            // key so the names stay unique across rows.
                            p_objDynamicGUI.SetParent(m_SWAP_SUMMARYGroupArea);
                            // The adjustment key is added so each row's area name is unique. For
                            // example, key 42 gives "gaSummaryAdjustmentStatus42".
                            string strGaOfflineAdjStatus = "gaSummaryAdjustmentStatus" + Converter.CastToString(adjustmentRow["gcAdjustmentKey"]);
                            // The area is created with no icon and no title.
                            result += CreateDynamicGroupArea(p_objDynamicGUI, strGaOfflineAdjStatus, "", "");

                            if (result.IsSuccess && Converter.CastToString(adjustmentRow["gcStatus"]) != NullDefault.StringDefault)
                            {
                                p_objDynamicGUI.SetParent(strGaOfflineAdjStatus);
                                result += CreateDynamicTemplate(p_objDynamicGUI, 500, "ApprovalStatus" + Converter.CastToString(adjustmentRow["gcAdjustmentKey"]),
                                                    Converter.CastToString(adjustmentRow["gcStatus"]));
                            }

                            if (result.IsSuccess && Converter.CastToString(adjustmentRow["gcStatusBy"]) != NullDefault.StringDefault
                                && (DateTime)adjustmentRow["gcStatusDate"] != NullDefault.DateTimeDefault)
                            {
                                p_objDynamicGUI.SetParent(strGaOfflineAdjStatus);
                                result += CreateDynamicTemplate(p_objDynamicGUI, 500, "StatusBy" + Converter.CastToString(adjustmentRow["gcAdjustmentKey"]),
                                                    "Status By " + adjustmentRow["gcStatusBy"] + " on " + ((DateTime)adjustmentRow["gcStatusDate"]).Date.ToShortDateString());
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Renders Adjustment Summary Information for Credit Adjustment
        /// </summary>
        /// <param name="dynamicGUI">GroupArea dynamic object</param>
        /// <param name="tableAdjustment">Adjustment information DataTable</param>
        /// <returns>Result</returns>
        private Core.Result RenderSummaryCreditAdjustmentInformationSection(DynamicGUI dynamicGUI, DataTable tableAdjustment)
        {
            // Shows one credit-information block per adjustment row. Each block is a swapped-in
            // user control whose fields are filled from the row and then renamed with the row's
            // key.
            Result result = Result.Success;
            // A single INFORMATION area holds every row's block.
            result += CreateDynamicGroupArea(dynamicGUI, "gaSummaryInformation", "32x32_Bill_Info.gif", "INFORMATION");
            if (result.IsSuccess)
            {
                foreach (DataRow dr in tableAdjustment.Rows)
                {
                    if (result.IsSuccess)
                    {
                        // The parent is set again on each pass because the previous row's calls
                        // changed the current parent.
                        dynamicGUI.SetParent("gaSummaryInformation");

                        // The container ID includes the adjustment key, which keeps each row's
                        // container separate.
                        string uccAdjustmentSummaryDetailInfo = "uccSummaryCreditAdjustmentDetailInfo" + Converter.CastToString(dr["gcAdjustmentKey"]);
                        UserControlContainer uccSummaryAdjustmentDetailInfo = new UserControlContainer();
                        uccSummaryAdjustmentDetailInfo.ID = uccAdjustmentSummaryDetailInfo;
                        uccSummaryAdjustmentDetailInfo.ResizesToContent = true;
                        uccSummaryAdjustmentDetailInfo.FollowsRightEdge = false;
                        uccSummaryAdjustmentDetailInfo.FollowsBottomEdge = false;
                        // The width is taken from m_HEIGHT_LINEITEM_INFOVIEWERPage, the same field
                        // used for the surcharge container.
                        uccSummaryAdjustmentDetailInfo.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);

                        result += dynamicGUI.AddUserContrlContainer(uccSummaryAdjustmentDetailInfo);
                        // SwapView loads the credit information ascx into this container. The
                        // FindControl calls below then look for the fixed IDs of the controls
                        // inside it.
                        result += this.SwapView(GetDecoratedName(uccAdjustmentSummaryDetailInfo), PagePath + "/LineItemInfoviewerSummaryTabCreditAdjustmentInformationSwap.ascx");

                        if (result.IsSuccess)
                        {
                            // Each control found is renamed with the adjustment key, so its ID no
                            // longer matches the fixed ID that is looked up for the next row. A
                            // control that is not found is skipped without an error.
                            GroupArea groupAreaInformation = FindControl("gaInformationInSummaryTab") as GroupArea;
                            if (groupAreaInformation != null)
                            {
                                groupAreaInformation.ID = "gaSummaryAdjustmentInformation" + Converter.CastToString(dr["gcAdjustmentKey"]);
                            }

                            EditBox ebCreditAmount = FindControl("ebCreditAmount") as EditBox;
                            if (ebCreditAmount != null)
                            {
                                // Shows the row's gcCreditAmount as it converts to a string.
                                ebCreditAmount.Text = Converter.CastToString(dr["gcCreditAmount"]);
                                ebCreditAmount.ID = "ebCreditCharges" + Converter.CastToString(dr["gcAdjustmentKey"]);
                            }


                            EditBox ebApplied = FindControl("ebApplied") as EditBox;
                            if (ebApplied != null)
                            {
                                ebApplied.Text = Converter.CastToString(dr["gcAppliedAmount"]);
                                ebApplied.ID = "ebApplied" + Converter.CastToString(dr["gcAdjustmentKey"]);
                            }

                            EditBox ebOther = FindControl("ebOther") as EditBox;
                            if (ebOther != null)
                            {
                                ebOther.Text = Converter.CastToString(dr["gcOtherAmount"]);
                                ebOther.ID = "ebOther" + Converter.CastToString(dr["gcAdjustmentKey"]);
                            }

                            EditBox ebRemainingBalance = FindControl("ebRemainingBalance") as EditBox;
                            if (ebRemainingBalance != null)
                            {
                                // Shown as the plain sum of the three columns, so each column's
                                // sign in the data decides its effect. For example, 100, -30 and
                                // -10 give 60. All three columns must hold decimal values for
                                // these casts.
                                ebRemainingBalance.Text = Converter.CastToString((decimal)dr["gcCreditAmount"] + (decimal)dr["gcAppliedAmount"] + (decimal)dr["gcOtherAmount"]);
                                ebRemainingBalance.ID = "ebRemainingBalance" + Converter.CastToString(dr["gcAdjustmentKey"]);
                            }
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region LineItemSummarySplit
        /// <summary>
        /// Renders the summary Charge Detail information section DynamicGroupArea.
        /// </summary>
        /// <param name="dynamicGUI">GroupArea dynamic object.</param>
        /// <param name="lineItem">Line item business object</param>
        /// <returns>Result</returns>
        private Core.Result RenderSummaryInformationSection(DynamicGUI dynamicGUI, ILineItem lineItem)
        {
            // Renders the INFORMATION area with a single bulleted line showing the line item's
            // principal charge, LineItemAmount.
            Result result = Result.Success;

            result += CreateDynamicGroupArea(dynamicGUI, "gaSummaryInformation", "32x32_Bill_Info.gif", "INFORMATION");
            if (result.IsSuccess)
            {
                dynamicGUI.SetParent("gaSummaryInformation");
                // The template has two placeholders and a bullet image. The two labels added next
                // fill {0} with the caption and {1} with the amount.
                result += dynamicGUI.AddTextTemplate("ttPrincipalCharges", "{0} {1}", 500, true, "BulletImage.gif");
                dynamicGUI.SetParent("ttPrincipalCharges");
                // The HTML non-breaking spaces keep the caption apart from the bullet and from the
                // amount.
                result += dynamicGUI.AddLabel("lblPrincipalCharge", "&nbsp;&nbsp;Principal Charges&nbsp;", NullDefault.StringDefault, true);
                result += dynamicGUI.AddLabel("lblPrincipalChargeAmount", Converter.CastToString(lineItem.LineItemAmount), NullDefault.StringDefault, true);
            }

            return result;
        }

        /// <summary>
        /// Renders the other details section (for Surcharge, Deposit, One-off, Penalty, and Refund line item type)
        /// </summary>
        /// <param name="dynamicGUI">The dynamic GUI object</param>
        /// <param name="lineItemType">The line item type</param>
        /// <returns>The result</returns>
        private Core.Result RenderSummaryInformationOtherDetails(DynamicGUI dynamicGUI, string lineItemType)
        {
            // Chooses the sections to render from lineItemType and the line item's setup. The
            // steps run in a fixed order: collect charge keys and quantity, create the group area,
            // render templates, then add the grids, deposit, penalty and service sections.
            Result result = Result.Success;
            ILineItem lineItem = CompList.GetByID("LineItem") as ILineItem;
            string strQuantity = NullDefault.StringDefault;
            string bundleType = NullDefault.StringDefault;
            ArrayList chargeKeys = new ArrayList();
            ArrayList penaltyKeys = new ArrayList();
            int penalizeLineItemsCount = NullDefault.IntDefault;

            // bundleType is set only for Surcharge or Discount one-off setups. Any non-empty value
            // later adds the linked line items grid.
            if (lineItem.LineItemSetup.OneOffTypeIndicator == LineItemSetupOneOffOption.Surcharge)
                bundleType = "Surcharge";
            else if (lineItem.LineItemSetup.OneOffTypeIndicator == LineItemSetupOneOffOption.Discount)
                bundleType = "Discount";

            // One-off and NSF types share one generator, which fills chargeKeys and the quantity
            // text.
            if (lineItemType.Equals("OneoffChargeType") || lineItemType.Equals("NSFType"))
                result += GenerateOneOffNSF(ref chargeKeys, ref strQuantity);

            if (lineItemType.Equals("DepositType"))
                result += GenerateDepositType(ref chargeKeys, ref strQuantity);

            // For application billing, every type except deposits adds the first transaction's
            // application fee key. The Contains check avoids a second copy when GenerateOneOffNSF
            // has already added the same key.
            if (!(lineItemType.Equals("DepositType")) && lineItem.LineItemSetup.BillingFamily == BillingFamily.Application
                && lineItem.AccountTransactions.Count > NullDefault.IntDefault && !chargeKeys.Contains(((IAccountTransaction)lineItem.AccountTransactions[0]).ApplicationFee.ApplicationFeeKey))
                chargeKeys.Add(((IAccountTransaction)lineItem.AccountTransactions[0]).ApplicationFee.ApplicationFeeKey);

            if (lineItemType.Equals("PenaltyType"))
            {
                // Penalty keys are looked up by the bill and the line item setup. They then give
                // the number of penalized line items for the bill run and account.
                result += GetPenaltyKey(lineItem.Bill.BillKey, lineItem.LineItemSetup.LineItemSetupKey, penaltyKeys);

                if (result.IsSuccess)
                {
                    ArrayList lineItemKeys = new ArrayList();
                    result += GetPenalizeLineItemKeys(penaltyKeys, lineItem.Bill.BillRun.BillRunKey,
                        lineItem.Bill.Account.AccountKey, lineItemKeys);

                    // The count is kept only when both lookups succeed. Otherwise it stays at
                    // NullDefault.IntDefault.
                    if (result.IsSuccess)
                        penalizeLineItemsCount = lineItemKeys.Count;
                }

                // Penalty and refund items get a "DETAILS" area, while every other type gets
                // "INFORMATION". All of them use the name gaSummaryOtherInformation, and for
                // refunds that area is created inside RenderLineItemRefundSummary.
                result += CreateDynamicGroupArea(dynamicGUI, "gaSummaryOtherInformation", "32x32_RateTableDetail.gif", "DETAILS");
            }
            else if (lineItemType.Equals("RefundType"))
                result += RenderLineItemRefundSummary(dynamicGUI);
            else
                result += CreateDynamicGroupArea(dynamicGUI, "gaSummaryOtherInformation", "32x32_Bill_Info.gif", "INFORMATION");

            if (result.IsSuccess)
                result += RenderLineItemTemplates(dynamicGUI, lineItemType, strQuantity, ref chargeKeys, ref penaltyKeys);

            if (lineItemType.Equals("OneoffChargeType") || lineItemType.Equals("NSFType"))
            {
                // The one-off charge grid is added only for cyclic or recurring cyclic setups.
                if (lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.CyclicCharges
                    || lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.RecurringCyclicCharges)
                {
                    dynamicGUI.SetParent(m_SWAP_SUMMARYGroupArea);
                    // An untitled, iconless area under the swap summary area holds the grid's
                    // container.
                    result += CreateDynamicGroupArea(dynamicGUI, "gaSummaryOneoffChargeGrid", "", "");
                    dynamicGUI.SetParent("gaSummaryOneoffChargeGrid");
                    UserControlContainer uccForOneoffCharge = new UserControlContainer();
                    uccForOneoffCharge.ID = "uccForSummaryOneoffCharge";
                    uccForOneoffCharge.ResizesToContent = true;
                    uccForOneoffCharge.FollowsBottomEdge = false;
                    uccForOneoffCharge.FollowsRightEdge = false;
                    // This container uses a fixed width of 630 pixels, unlike the other containers
                    // in this file.
                    uccForOneoffCharge.Width = Unit.Pixel(630);
                    result += dynamicGUI.AddUserContrlContainer(uccForOneoffCharge);
                    result += this.SwapView(GetDecoratedName("uccForSummaryOneoffCharge"), PagePath + "/LineItemInfoviewerOneoffChargeGridSwap.ascx");

                    // The grid is looked up after the swap. NSF items retitle it, and a missing
                    // grid is added to the result as an error.
                    Grid grdOneoffCharges = FindControl("grdOneoffCharge") as Grid;
                    if (grdOneoffCharges != null)
                    {
                        if (lineItemType.Equals("NSFType"))
                            grdOneoffCharges.Title = "NSFS";
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "One-off grid not Found  in RenderSummaryInformationOtherDetails().");
                    }
                }
            }

            if (lineItemType.Equals("DepositType"))
            {
                // Deposit details are rendered only for deposits whose setup is DepositPaid.
                if (lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.DepositPaid)
                    result += RenderDepositDetails(dynamicGUI, lineItem);
            }

            if (bundleType != NullDefault.StringDefault)
            {
                // The surcharge grid follows the same steps as the one-off grid: an empty area, a
                // container, then SwapView into it.
                dynamicGUI.SetParent(m_SWAP_SUMMARYGroupArea);
                result += CreateDynamicGroupArea(dynamicGUI, "gaSummarySurchargeGrid", "", "");
                dynamicGUI.SetParent("gaSummarySurchargeGrid");

                UserControlContainer uccSurcharge = new UserControlContainer();
                uccSurcharge.ID = "uccUserControlContainerForSurcharge";
                uccSurcharge.ResizesToContent = true;
                uccSurcharge.FollowsBottomEdge = false;
                uccSurcharge.FollowsRightEdge = false;
                uccSurcharge.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);
                result += dynamicGUI.AddUserContrlContainer(uccSurcharge);
                result += this.SwapView(GetDecoratedName("uccUserControlContainerForSurcharge"), PagePath + "/LineItemInfoviewerSurchargeGridSwap.ascx");

                // The linked line items grid is filled only when every step up to and including
                // the swap succeeded.
                if (result.IsSuccess)
                    result += PopulateLinkedLIsGrid(lineItem);
            }

            // Receives the penalized line item count found earlier, which stays at the default if
            // those lookups failed.
            if (lineItemType.Equals("PenaltyType"))
                result += RenderSummaryOtherPenaltyDetails(dynamicGUI, lineItem, penalizeLineItemsCount);

            // Service-based information is added last, and only if nothing before it failed.
            if (result.IsSuccess)
                result += RenderServiceBasedInformation(dynamicGUI, lineItem);

            return result;
        }

        /// <summary>
        /// Renders the Refund detail for Summary tab
        /// </summary>
        /// <param name="dynamicGUI">The dynamic GUI object</param>
        /// <returns>The result object</returns>
        private Core.Result RenderLineItemRefundSummary(DynamicGUI dynamicGUI)
        {
            // Renders a DETAILS area with the refund number, the refunded amount and the number of
            // items the refund touched.
            Result result = Result.Success;
            ArrayList lineItemKeys = new ArrayList();
            ArrayList accTransKeys = new ArrayList();
            ArrayList paymentKeys = new ArrayList();
            int refundKey = NullDefault.IntDefault;
            int affectedItemCount = NullDefault.IntDefault;

            ILineItem lineItem = CompList.GetByID("LineItem") as ILineItem;
            // Without a LineItem component, nothing is rendered and the method returns Success.
            if (lineItem != null)
            {
                // Fills refundKey and three key lists: line items, account transactions and
                // payments.
                result += GetRefundedItemKeys(lineItem.LineItemKey, out refundKey, lineItemKeys, accTransKeys, paymentKeys);
                
                // The affected count is the total of all three lists. For example, 2 line items, 1
                // transaction and 0 payments give "Affected 3 item(s)". If the lookup fails, the
                // count stays at the default, but the section is still rendered.
                if (result.IsSuccess)
                    affectedItemCount = lineItemKeys.Count + accTransKeys.Count + paymentKeys.Count;

                // Create the detail group area
                result += CreateDynamicGroupArea(dynamicGUI, "gaSummaryOtherInformation",
                    "32x32_RateTableDetail.gif", "DETAILS");

                dynamicGUI.SetParent("gaSummaryOtherInformation");
                // The refund key is used both in the text and in the control names, so the names
                // change with each refund.
                string strDetail = " Refund #&nbsp;" + refundKey.ToString();
                result += dynamicGUI.AddTextTemplate("ttRefund" + refundKey.ToString(), "{0} {1}", 500, true, "BulletImage.gif");
                dynamicGUI.SetParent("ttRefund" + refundKey.ToString());
                // This label passes "OnClickRefundInfoviewer" as its third AddLabel argument,
                // where the other labels in this file pass StringDefault.
                result += dynamicGUI.AddLabel("lblRefund_" + refundKey.ToString(), strDetail, "OnClickRefundInfoviewer", true);
                
                // The "C" format shows the amount as currency in the current culture.
                strDetail = "&nbsp;refunded " + lineItem.LineItemAmount.ToString("C");
                result += dynamicGUI.AddLabel("lblRefundKey_" + refundKey.ToString(), "  "+strDetail, NullDefault.StringDefault, true);

                if (result.IsSuccess)
                {
                    dynamicGUI.SetParent("gaSummaryOtherInformation");
                    // The affected-items line is added only if every earlier step succeeded.
                    result += CreateDynamicTemplate(dynamicGUI, 500, "ttRefundAffected", "Affected&nbsp;"+ affectedItemCount+"&nbsp;item(s)");
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the charge keys and quantity text for one-off and NSF items. NSF setups use the
        /// application fees on the line item's account transactions. Other setups load the one-off
        /// charges behind those transactions and add up their quantities.
        /// </summary>
        private Core.Result GenerateOneOffNSF(ref ArrayList p_applicationFeeKeys, ref string p_quantity)
        {
            Result result = Result.Success;
            ILineItem lineItem = CompList.GetByID("LineItem") as ILineItem;
            double qty = NullDefault.DoubleDefault;
            if (lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.NSFService ||
                lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.NSFDebitAccount)
            {
                // Only the first transaction's application fee key is added, even though the
                // quantities of every transaction are summed below.
                if (lineItem.AccountTransactions.Count > NullDefault.IntDefault)
                    p_applicationFeeKeys.Add(((IAccountTransaction)lineItem.AccountTransactions[0]).ApplicationFee.ApplicationFeeKey);

                foreach (IAccountTransaction accountTransaction in lineItem.AccountTransactions)
                {
                    qty = qty + accountTransaction.ApplicationFee.Quantity;
                }
                // The quantity text is set only when the sum is above the default. For example,
                // fee quantities of 1 and 2 give "Quantity 3".
                if (qty > NullDefault.DoubleDefault)
                    p_quantity = "Quantity " + Converter.CastToString(qty);
            }
            else
            {
                ArrayList oneoffChargeKeys = new ArrayList();
                // Collects the one-off charge keys referenced by the line item's account
                // transactions.
                result += GetOneoffChargeKey(lineItem.AccountTransactions, out oneoffChargeKeys);
                IOneoffChargeCollection oneoffCharges;
                // Charges are loaded only when at least one key was found. Otherwise the quantity
                // text stays empty.
                if (result.IsSuccess && oneoffChargeKeys.Count > NullDefault.IntDefault)
                {
                    oneoffCharges = CompList.GetByID(m_ONEOFFCHARGES) as IOneoffChargeCollection;
                    if (oneoffCharges != null)
                    {
                        // Fills the m_ONEOFFCHARGES component. Its items are then enumerated to
                        // add up their quantities.
                        result += oneoffCharges.LoadOneoffChargesDetails(oneoffChargeKeys);
                        if (result.IsSuccess)
                        {
                            if (oneoffCharges.Count > 0)
                            {
                                foreach (IOneoffCharge oneoffCharge in oneoffCharges)
                                {
                                    qty = qty + oneoffCharge.Quantity;
                                }
                            }
                            // CR2414 for cyclic oneoff charge, Quantity is not null
                            this.SaveStateValue(m_SVSUMOFONEOFFCHARGEQUANTITIES, qty);
                            p_quantity = "Quantity " + Converter.CastToString(qty);
                        }
                    }
                    else
                    {
                        // A missing one-off charge component is reported as an error Result.
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, " Not able to allocate memory to One-off object in RenderSummaryInformationOtherDetails().");
                    }

                }
            }

            return result;
        }
        #endregion
    }
}
