/*
 * Builds the Summary tab of the line item viewer on a dynamic GUI, branching on the line item type
 * string held in applet state. Payment and reversal types load payment details and swap a payment
 * grid user control into a container. Credit and debit adjustments, and their deposit
 * counterparts, gather distinct adjustment keys from the line item's transactions, load a details
 * table and render status and information sections. All other types get a status section, a budget
 * billing block for variant items, and further detail rows. Every method reads the same "LineItem"
 * component from CompList and accumulates Result values with +=, and many later steps run only
 * while the accumulated result is still a success. Controls land under whatever SetParent last
 * named, so the order of SetParent calls decides where each row nests.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using Welririx.CDR;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.RateTable;
using Welririx.Resources.RateTable;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    /// <summary>
    /// ManageLineItemInfoviewerApplet: Applet to show LineItemInfoviewer details.
    /// </summary>
    public partial class ManageLineItemInfoviewerApplet : InfoViewerApplet
    {
        /// <summary>
        /// This method is called with different-different line item type
        /// </summary>
        /// <param name="p_applicationFeeKeys">arrayList containing Application fee key</param>
        /// <param name="p_quantity">Quantity of line Item</param>
        /// <returns>result is success</returns>
        Result GenerateDepositType(ref ArrayList p_applicationFeeKeys, ref string p_quantity)
        {
            // Always returns Success; the real output goes through the ref parameters. For
            // deposit-type line items it adds one application fee key and may replace p_quantity.
            // For any other type both refs are left as the caller passed them.
            Result retVal = Result.Success;
            ILineItem lineItem = this.CompList.GetByID("LineItem") as ILineItem;

            if (lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.Deposit)
            {
                double quantity = NullDefault.DoubleDefault;

                // Only the first deposit transaction's fee key is added, so each call adds at most
                // one key, even when later transactions carry other fees.
                if (lineItem.DepositTransactions.Count > NullDefault.IntDefault)
                {
                    // Take first one 
                    p_applicationFeeKeys.Add(((IDepositTransaction)lineItem.DepositTransactions[0]).ApplicationFee.ApplicationFeeKey);
                }

                // Quantities are summed over all deposit transactions, not just the first.
                // Example: two transactions with fee quantities 2 and 3 give 5, so p_quantity
                // becomes "Quantity " followed by 5 as converted by Converter.CastToString.
                foreach (IDepositTransaction depositTransaction in lineItem.DepositTransactions)
                {
                    quantity += depositTransaction.ApplicationFee.Quantity;
                }

                // If the sum does not exceed the default, p_quantity keeps the caller's value,
                // which decides later whether a quantity row is shown.
                if (quantity > NullDefault.DoubleDefault)
                {
                    p_quantity = "Quantity " + Converter.CastToString(quantity);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Adds optional rows under gaSummaryOtherInformation in a fixed order: units, application
        /// fees, penalty run details, delinquency exempt, service based, reading based and
        /// quantity. Each text starts as NullDefault.StringDefault, and its row is added only if
        /// the text was changed. Results accumulate, so one failed row does not stop the rows after
        /// it.
        /// </summary>
        Result RenderLineItemTemplates(DynamicGUI p_dynamicGUI, string p_lineItemType, string p_quantity,
                                                                    ref ArrayList p_applicationFeeKeys, ref ArrayList p_penaltyKeys)
        {
            Result retVal = Result.Success;
            ILineItem lineItem = this.CompList.GetByID("LineItem") as ILineItem;

            string units = NullDefault.StringDefault;
            string delinquencyExempt = NullDefault.StringDefault;
            string serviceBased = NullDefault.StringDefault;
            string readingBased = NullDefault.StringDefault;

            if (lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.ServiceBased)
            {
                serviceBased = "Service Based";
            }

            // Checked independently of TypeIndicator, so a "Reading Based" row can appear without
            // a "Service Based" row.
            if (lineItem.LineItemSetup.ServiceBasedTypeIndicator == LineItemSetupSrvBasedOption.ReadingBased)
            {
                readingBased = "Reading Based";
            }

            #region Units Calculation
            // The int count is widened to double for the comparison with
            // NullDefault.DoubleDefault. Units are only worked out for users holding the Utility
            // Billing license.
            if (this.CurrentUser.HasLicense("Utility Billing") && lineItem.LineItemRates.Count > NullDefault.DoubleDefault)
            {
                ILineItemRate unitLineItemRate;
                double convertedUnits = NullDefault.DoubleDefault;
                bool meterSizeBased = false;

                // Both state values are unboxed by direct casts, so the state must hold a bool and
                // a MeterSizeProcessingMode when this runs.
                if ((bool)this.GetStateValue(m_SVMETERSIZEBASED) &&
                    (RateTableConfig.MeterSizeProcessingMode)this.GetStateValue(m_SVMETERSIZEPROCESSINGMODE) == RateTableConfig.MeterSizeProcessingMode.ConvertUnits)
                {
                    meterSizeBased = true;
                }

                // The meter-size path is taken only when the state marks meter-size based rates
                // and the mode is ConvertUnits. Both helpers receive the same flag, so the chosen
                // rate and its converted amount are requested in the same mode.
                if (meterSizeBased)
                {
                    unitLineItemRate = GetUnitOfMeasureLineItemRate(lineItem, true);
                    convertedUnits = GetConvertedUnitsAmount(unitLineItemRate, true);
                }
                else
                {
                    unitLineItemRate = GetUnitOfMeasureLineItemRate(lineItem, false);
                    convertedUnits = GetConvertedUnitsAmount(unitLineItemRate, false);
                }

                // With no matching rate, no units row is produced and convertedUnits is ignored.
                if (unitLineItemRate != null)
                {
                    units = "Units " + Converter.CastToString(convertedUnits);

                    // The unit of measure is appended only when the service's asset type is
                    // neither None nor Flat. Example: "Units 12" becomes "Units 12 " followed by
                    // the rate's UnitOfMeasure.
                    if (unitLineItemRate.AccountService.ServiceOptions.AssetType != ServiceDefinitionAssetType.None &&
                        unitLineItemRate.AccountService.ServiceOptions.AssetType != ServiceDefinitionAssetType.Flat)
                    {
                        units = units + " " + unitLineItemRate.CalculationDetail.UnitOfMeasure;
                    }
                }
            }

            if (units != NullDefault.StringDefault)
            {
                // The parent is set again before each summary row because RenderApplicationFees
                // and other calls in between move it to their own templates. Without the reset, a
                // row would nest inside the last template added.
                p_dynamicGUI.SetParent("gaSummaryOtherInformation");
                retVal += CreateDynamicTemplate(p_dynamicGUI, 500, "UnitsSummary", units);
            }
            #endregion

            if (lineItem.LineItemSetup.IsDelinquencyExempt)
            {
                delinquencyExempt = "Delinquency Exempt";
            }

            // The keys rendered here are the ones the caller collected, for example the deposit
            // fee key added by GenerateDepositType. They are shown only for Application billing
            // family items.
            if (lineItem.LineItemSetup.BillingFamily == BillingFamily.Application)
            {
                retVal += RenderApplicationFees(p_dynamicGUI, ref p_applicationFeeKeys);
            }

            // Penalty run details are rendered only when the caller supplies at least one penalty
            // key.
            if (p_penaltyKeys.Count > 0)
            {
                retVal += RenderPenaltyRunDetails(p_dynamicGUI, p_penaltyKeys);
            }

            if (delinquencyExempt != NullDefault.StringDefault)
            {
                p_dynamicGUI.SetParent("gaSummaryOtherInformation");
                retVal += CreateDynamicTemplate(p_dynamicGUI, 500, "DelinquencyExemptSummary", delinquencyExempt);
            }

            if (serviceBased != NullDefault.StringDefault)
            {
                p_dynamicGUI.SetParent("gaSummaryOtherInformation");
                retVal += CreateDynamicTemplate(p_dynamicGUI, 500, "ServiceBaseSummary", serviceBased);
            }

            if (readingBased != NullDefault.StringDefault)
            {
                p_dynamicGUI.SetParent("gaSummaryOtherInformation");
                retVal += CreateDynamicTemplate(p_dynamicGUI, 500, "ReadingBaseSummary", readingBased);
            }

            // Display quantity of Line Item
            if (this.CurrentUser.HasLicense("Utility Billing") && p_quantity != NullDefault.StringDefault)
            {
                // The quantity row needs both the Utility Billing license and a p_quantity changed
                // from the default, such as "Quantity 5" from GenerateDepositType.
                p_dynamicGUI.SetParent("gaSummaryOtherInformation");
                retVal += CreateDynamicTemplate(p_dynamicGUI, 500, "QuantitySummary", p_quantity);
            }

            return retVal;
        }

        /// <summary>
        /// For each application fee key, a fresh Fee component is created and loaded by that key. A
        /// bulleted "{0} {1}" template is then filled with a static "Application #" label and a
        /// bold application number label wired to OnClickApplicationNumber. Control IDs carry the
        /// key as a suffix so that rows for different fees are told apart. The ref list is read but
        /// never reassigned.
        /// </summary>
        Result RenderApplicationFees(DynamicGUI p_dynamicGUI, ref ArrayList p_applicationFeeKeys)
        {
            Result retVal = Result.Success;
            IFee fee = null;
            // The foreach unboxes each ArrayList element to int, so the list must contain only int
            // keys.
            foreach (int applicationFeeKey in p_applicationFeeKeys)
            {
                fee = this.NewComponent("Welririx.CDR.Fee", this.CurrentUser) as IFee;
                fee.ApplicationFeeKey = applicationFeeKey;

                //load fee to Fee Component.
                Result feeResult = fee.LoadByKey();
                // Every load result is added to retVal, so the method reports a failed load even
                // when rows for the other fees render.
                retVal += feeResult;

                // Only this fee's load decides its row, so one failed load does not stop the rows
                // for later fees.
                if (feeResult.IsSuccess && !feeResult.IsNoDataFound)
                {
                    p_dynamicGUI.SetParent("gaSummaryOtherInformation");
                    retVal += p_dynamicGUI.AddTextTemplate("ttAppFee" + applicationFeeKey, "{0} {1}",
                        500, true, "BulletImage.gif");

                    // The two labels go into the template just added, filling its {0} and {1}
                    // slots in the order they are added.
                    p_dynamicGUI.SetParent("ttAppFee" + applicationFeeKey);
                    retVal += p_dynamicGUI.AddLabel("lblApFee#" + applicationFeeKey, "&nbsp;&nbsp;Application #&nbsp;",
                        NullDefault.StringDefault, true);

                    retVal += p_dynamicGUI.AddLabel("lblAppFeeDetails_" + applicationFeeKey, "  <b>" +
                        fee.Application.ApplicationNumber + "</b>", "OnClickApplicationNumber", true);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Creates a container that resizes to its content and does not follow the right or bottom
        /// edge, and adds it to the dynamic GUI. SwapView then loads the payment grid user control
        /// into it using the container's decorated name, so the container has to be added first.
        /// </summary>
        Result RenderSummaryPaymentGridSection(DynamicGUI p_objDynamicGUI)
        {
            Result retVal = Result.Success;

            /// Added UserControlContainer.
            UserControlContainer uccUserControlContainer = new UserControlContainer();
            uccUserControlContainer.ID = "uccUserControlContainer";
            uccUserControlContainer.ResizesToContent = true;
            uccUserControlContainer.FollowsRightEdge = false;
            uccUserControlContainer.FollowsBottomEdge = false;
            // The width comes from the height constant.
            uccUserControlContainer.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);

            retVal += p_objDynamicGUI.AddUserContrlContainer(uccUserControlContainer);
            retVal += SwapView(GetDecoratedName("uccUserControlContainer"), PagePath + "/LineItemInfoviewerSummaryTabPaymentGridSwap.ascx");
            return retVal;
        }

        /// <summary>
        /// Does nothing for non-variant line items and returns Success. Otherwise it adds a BUDGET
        /// BILLING group area with actual amount and variance rows, both formatted with the "C"
        /// currency format of the current culture.
        /// </summary>
        private Result RenderBudgetBillingSummary(DynamicGUI dynamicGUI, ILineItem lineItem)
        {
            Result result = Result.Success;

            if (lineItem.IsVariant)
            {
                result += CreateDynamicGroupArea(dynamicGUI, _groupArea_BudgetBillingSummary, "Billing/", "32x32_Services.gif", "BUDGET BILLING");
                dynamicGUI.SetParent(_groupArea_BudgetBillingSummary);

                result += AddLineItemTextTemplate(
                    dynamicGUI,
                    "ttActualAmount",
                    "lblActualAmount",
                    this.LoadLocalString("ActualAmount", new string[] { lineItem.ActualAmount.ToString("C") }),
                    _groupArea_BudgetBillingRateTab,
                    string.Empty
                    );
                // The parent is reset to the summary area so the variance row lands beside the
                // actual amount row.
                dynamicGUI.SetParent(_groupArea_BudgetBillingSummary);

                result += AddLineItemTextTemplate(dynamicGUI,
                    "ttVariance",
                    "lblVariance",
                    this.LoadLocalString("Variance", new string[] { lineItem.VarianceAmount.ToString("C") }),
                    _groupArea_BudgetBillingRateTab,
                    string.Empty
                    );
            }

            return result;
        }

        /// <summary>
        /// Render Rate tab for Budget Billing.
        /// </summary>
        private Result RenderBudgetBillingRateTab(DynamicGUI dynamicGUI, ILineItem lineItem)
        {
            // Variant line items only: adds the bill's summed variant actuals, the remaining
            // budgeted amount and a "show work" row explaining how the line item amount was
            // distributed. The amounts come from the line item's bill rather than from the line
            // item itself.
            Result result = Result.Success;

            if (lineItem.IsVariant)
            {
                result += CreateDynamicGroupArea(dynamicGUI, _groupArea_BudgetBillingRateTab, "Billing/", "32x32_Services.gif", "BUDGET BILLING");
                dynamicGUI.SetParent(_groupArea_BudgetBillingSummary);

                IBill bill = lineItem.Bill;

                dynamicGUI.SetParent(_groupArea_BudgetBillingRateTab);

                result += AddLineItemTextTemplate(
                    dynamicGUI,
                    "ttSumActual",
                    "lblSumActual",
                    this.LoadLocalString("SumActual", new string[] { bill.VariantActualAmount.ToString("C") }),
                    _groupArea_BudgetBillingRateTab,
                    string.Empty
                    );

                // This uses the same derivation as GetBudgetedAmountCalculation. Example:
                // BudgetedAmount 200, BudgetedActualAmount 230 and VariantActualAmount 120 give
                // varianceActual 110 and neededVariant 90. Both Math.Round calls use the default
                // midpoint-to-even rounding at two decimals.
                decimal varianceActual = Math.Round(bill.BudgetedActualAmount - bill.VariantActualAmount, 2);
                decimal neededVariant = Math.Round(bill.BudgetedAmount - varianceActual, 2);

                result += AddLineItemTextTemplate(dynamicGUI,
                    "ttNeededVariant",
                    "lblNeededVariant",
                    this.LoadLocalString("RemainingBudgeted", new string[] { neededVariant.ToString("C") }),
                    _groupArea_BudgetBillingRateTab,
                    string.Empty
                    );


                string calculationToolTip, calculationText;
                // GetBudgetedAmountCalculation always returns Success, so the check below reflects
                // only the earlier template results. Any earlier failure hides the show-work row.
                result += GetBudgetedAmountCalculation(lineItem, out calculationToolTip, out calculationText);
                if (result.IsSuccess)
                {
                    result += AddLineItemTextTemplate(dynamicGUI,
                    "ttShowWork",
                    "lblShowWork",
                    this.LoadLocalString("BBShowWork",
                        new string[] { calculationText, lineItem.LineItemAmount.ToString("C") }),
                    _groupArea_BudgetBillingRateTab,
                    calculationToolTip
                    );
                }


            }

            return result;
        }

        /// <summary>
        /// Get the calculation details based on which line item amount has been calculated
        /// </summary>
        /// <param name="lineItem">Line Item to determine calculation method</param>
        /// <param name="calculationToolTip">tooltip to indicate calculation method</param>
        /// <param name="calculationText">Calculation to show Actual work</param>
        private Result GetBudgetedAmountCalculation(ILineItem lineItem, out string calculationToolTip, out string calculationText)
        {
            // Chooses between weighted and equal distribution and writes a tooltip and a formula
            // text. Both come back through the out parameters and explain how the stored line item
            // amount was reached. A nonzero rounding remainder is appended to both.
            Result result = Result.Success;

            IBill currentBill = lineItem.Bill;
            // This is a deferred LINQ query, so Any and Count each enumerate the bill's line items
            // again. Cast throws if an item is not an ILineItem.
            var variantLineItems =
                currentBill.LineItems.Cast<ILineItem>().Where(x => x.IsVariant);

            // Any variant item with a negative actual switches the whole bill to equal
            // distribution. Example: variant actuals 40, 100 and -20 select it.
            bool usedEqualDistribution = variantLineItems.Any(x => x.ActualAmount < 0);


            decimal varianceActual =
                Math.Round(currentBill.BudgetedActualAmount - currentBill.VariantActualAmount, 2);
            decimal neededVariant = Math.Round(currentBill.BudgetedAmount - varianceActual, 2);


            // The weighted text is the default and is replaced below when equal distribution
            // applies. The displayed factor is the bill's VariantBudgetedAmount, while the
            // rounding figure is measured against neededVariant.
            calculationToolTip = this.LoadLocalString("BBWeightedDistribution");
            calculationText =
                string.Format("( {0} * {1} / {2} )",
                              Math.Round(lineItem.ActualAmount, 2),
                              currentBill.VariantBudgetedAmount,
                              currentBill.VariantActualAmount
                    );

            // Weighted-distribution rounding: the difference between the stored line item amount
            // and ActualAmount * neededVariant / VariantActualAmount, rounded to cents. Example:
            // actual 40, neededVariant 90, VariantActualAmount 120 gives 30; a stored amount of
            // 30.01 leaves 0.01. Equal distribution replaces it below, so it is not worked out
            // there, where offsetting actuals can sum VariantActualAmount to zero.
            decimal roundingAmount = usedEqualDistribution ? 0 : Math.Round(lineItem.LineItemAmount - ((lineItem.ActualAmount * (neededVariant)) / currentBill.VariantActualAmount), 2);

            if (usedEqualDistribution)
            {
                // The count is at least one here, because Any matched at least one variant item,
                // so the division in the rounding step cannot be by zero.
                int countOfVariantLineItems = variantLineItems.Count();
                calculationToolTip = this.LoadLocalString("BBEqualDistribution");

                calculationText =
                string.Format("( {0} - ( ({1} - {2}) / {3} ) )",
                              Math.Round(lineItem.ActualAmount, 2),
                              currentBill.VariantActualAmount,
                              neededVariant,
                              countOfVariantLineItems
                    );

                // Each item's share is its actual minus an equal part of the overshoot. Example:
                // actuals 40, 100 and -20 sum to 120; with neededVariant 90 over 3 items, each
                // loses 10, so the first item's share is 30. A stored amount of 30 leaves a
                // rounding of 0.
                roundingAmount = Math.Round(lineItem.LineItemAmount - (lineItem.ActualAmount - ((currentBill.VariantActualAmount - neededVariant) / countOfVariantLineItems)), 2);
            }


            // A zero remainder adds nothing. Otherwise the BBRounding text is appended to the
            // tooltip, and the signed value is appended after " + ", so a negative remainder shows
            // as "+ -0.01".
            if (roundingAmount != 0)
            {
                calculationToolTip += this.LoadLocalString("BBRounding");
                calculationText += " + " + roundingAmount.ToString();
            }

            return result;
        }


        /// <summary>
        /// Adds the STATUS group area and a principal charges row showing the line item amount. If
        /// everything has succeeded so far, it formats the amount as currency, works out the paid
        /// and dispute texts and passes them to the dispute section.
        /// </summary>
        Result RenderSummaryStatusSection(DynamicGUI dynamicGUI)
        {
            Result retVal = Result.Success;
            ILineItem lineItem = this.CompList.GetByID("LineItem") as ILineItem;
            string status = NullDefault.StringDefault;
            string pendingType = NullDefault.StringDefault;

            retVal += CreateDynamicGroupArea(dynamicGUI, "gaSummaryStatus", "32x32_PaymentStatus.gif", "STATUS");

            dynamicGUI.SetParent("gaSummaryStatus");
            retVal += dynamicGUI.AddTextTemplate("ttPrincipalCharges", "{0} {1}", 500, true, "BulletImage.gif");

            dynamicGUI.SetParent("ttPrincipalCharges");
            retVal += dynamicGUI.AddLabel("lblPrincipalCharge", "&nbsp;&nbsp;Principal Charges&nbsp;", NullDefault.StringDefault, true);

            retVal += dynamicGUI.AddLabel("lblPrincipalChargeAmount", Converter.CastToString(lineItem.LineItemAmount), NullDefault.StringDefault, true);

            if (retVal.IsSuccess)
            {
                // The label is looked up by its plain ID. If the lookup finds nothing, the amount
                // keeps its unformatted text and no error is recorded.
                Welririx.UI.Web.Controls.Label lblPrincipalChargeAmount = this.FindControl("lblPrincipalChargeAmount") as Welririx.UI.Web.Controls.Label;

                if (lblPrincipalChargeAmount != null)
                {
                    lblPrincipalChargeAmount.FormatType = EditBox.TextFormats.Currency;
                    lblPrincipalChargeAmount.DecimalPlaces = 2;
                }

                // The status is either "Fully paid" or "Unpaid". It stays at the default only when
                // an earlier step failed, and then the dispute section is skipped anyway.
                if (lineItem.IsPaid)
                {
                    status = "Fully paid";
                }
                else
                {
                    status = "Unpaid";
                }

                // Any pending type other than Disputed leaves pendingType at the default, which
                // suppresses the dispute rows.
                if (lineItem.PendingType == LineItemPendingStatus.Disputed)
                {
                    pendingType = "In Dispute";
                }
            }

            if (retVal.IsSuccess)
            {
                retVal += RenderSummaryDisputeSection(dynamicGUI, pendingType, status);
            }
            return retVal;
        }

        /// <summary>
        /// Without the accid_ShowDispute access right nothing is rendered and Success is returned,
        /// so even the paid status row is hidden. Otherwise it adds a status row and, for disputed
        /// items, a dispute row followed by the dispute details.
        /// </summary>
        Result RenderSummaryDisputeSection(DynamicGUI dynamicGUI, string pendingType, string status)
        {
            Result retVal = Result.Success;

            if (this.CurrentUser.HasAccess(accid_ShowDispute))
            {
                dynamicGUI.SetParent("gaSummaryStatus");
                retVal += CreateDynamicTemplate(dynamicGUI, 500, "Status", status);

                dynamicGUI.SetParent("gaSummaryStatus");
                if (!pendingType.Equals(NullDefault.StringDefault))
                {
                    retVal += CreateDynamicTemplate(dynamicGUI, 500, "Dispute", pendingType);
                    IDispute dispute = this.CompList.GetByID(m_DISPUTE) as IDispute;

                    if (dispute != null)
                    {
                        dynamicGUI.SetParent("gaSummaryStatus");
                        // A five-slot template that RenderDisputedInfo fills once the parent is
                        // moved to it. Its add result is not accumulated.
                        dynamicGUI.AddTextTemplate("ttDisputed", "{0}{1}{2}{3}{4}", 500, true);
                        dynamicGUI.SetParent("ttDisputed");
                        retVal += RenderDisputedInfo(dynamicGUI, dispute);
                    }
                    else
                    {
                        // A missing dispute component is reported as a Debug-severity
                        // NULLComponent result rather than being rendered.
                        retVal += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Debug, "Null Dispute Object in COMPLIST in RenderSummaryStatusSection().");
                    }
                }
            }

            return retVal;
        }


        /// <summary>
        /// Entry point for the tab. It needs the summary group area to exist and the LineItem
        /// component to be present, and returns a Debug result naming the missing one otherwise.
        /// Any type string not matched below, including unrecognised values, falls through to the
        /// general branch.
        /// </summary>
        Result RenderSummaryTab()
        {
            Result retVal = Result.Success;
            GroupArea appletSummaryGroupArea = this.FindControl(m_SWAP_SUMMARYGroupArea) as GroupArea;

            if (appletSummaryGroupArea != null)
            {
                DynamicGUI dynamicGUI = new DynamicGUI(appletSummaryGroupArea);

                dynamicGUI.SetParent(m_SWAP_SUMMARYGroupArea);
                string currLineItemType = GetStringSessionValue(this.GetStateValue(_SVLINEITEMTYPE));
                ILineItem lineItem = this.CompList.GetByID("LineItem") as ILineItem;

                if (lineItem != null)
                {
                    // These are case-sensitive ordinal comparisons against fixed type names.
                    if (currLineItemType.Equals("PaymentType") ||
                               currLineItemType.Equals("ReversalType"))
                    {
                        retVal += GetPaymentDetails();

                        if (retVal.IsSuccess)
                        {
                            retVal += this.RenderSummaryPaymentGridSection(dynamicGUI);
                        }
                    }
                    else if (currLineItemType.Equals("CreditAdjustmentType") ||
                            currLineItemType.Equals("DebitAdjustmentType"))
                    {
                        retVal += GenerateCreditDebitAdjustment(dynamicGUI, currLineItemType);
                    }
                    else if (currLineItemType.Equals("CreditDepositAdjustmentType") ||
                            currLineItemType.Equals("DebitDepositAdjustmentType"))
                    {
                        retVal += GenerateDepositAdjustment(dynamicGUI, currLineItemType);
                    }
                    else
                    {
                        // Microtransaction and Adhoc line items skip the status section.
                        if ((lineItem.LineItemSetup.TypeIndicator != LineItemSetupTypeIndicator.Microtransaction) &&
                            (lineItem.LineItemSetup.TypeIndicator != LineItemSetupTypeIndicator.Adhoc))
                        {
                            retVal += RenderSummaryStatusSection(dynamicGUI);
                        }

                        // The budget billing summary is rendered even when the status section
                        // failed, because it is not gated on retVal.
                        if (lineItem.IsVariant)
                        {
                            dynamicGUI.SetParent(m_SWAP_SUMMARYGroupArea);
                            retVal += RenderBudgetBillingSummary(dynamicGUI, lineItem);
                        }

                        // Because retVal includes the status and budget results, a failure in
                        // either skips the remaining detail rows.
                        if (retVal.IsSuccess)
                        {
                            dynamicGUI.SetParent(m_SWAP_SUMMARYGroupArea);
                            retVal += RenderSummaryInformationOtherDetails(dynamicGUI, currLineItemType);
                        }
                    }
                }
                else
                {
                    retVal += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Debug, "NULL LineItem Component in RenderSummaryGroupArea().");
                }
            }
            else
            {
                retVal += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Debug, "Group Area not Found  in RenderSummaryGroupArea().");
            }

            return retVal;
        }

        #region Adjustment Credit/Debit

        /// <summary>
        /// Collects adjustment keys from the account transactions and loads their details into a
        /// table through the m_ADJUSTMENTS collection. It then renders the adjustment status
        /// section. Credit adjustments also work out the applied and other amounts before their
        /// information section; debit adjustments use the general information section. With no
        /// keys, the plain status section is rendered instead.
        /// </summary>
        Result GenerateCreditDebitAdjustment(DynamicGUI p_dynamicGUI, string p_lineItemType)
        {
            Result retVal = Result.Success;
            ILineItem lineItem = this.CompList.GetByID("LineItem") as ILineItem;
            DataTable adjustmentPaymentDetails = null;
            ArrayList adjustmentKeys = new ArrayList();

            // The out parameter replaces the list created above.
            retVal += GetAdjustmentKey(lineItem.AccountTransactions, out adjustmentKeys);

            if (retVal.IsSuccess)
            {
                if (adjustmentKeys.Count > NullDefault.IntDefault)
                {
                    IAdjustmentCollection adjustmentCollection = this.CompList.GetByID(m_ADJUSTMENTS) as IAdjustmentCollection;

                    if (adjustmentCollection != null)
                    {
                        retVal += adjustmentCollection.LoadAdjustmentDetailsForLineItem(adjustmentKeys, ref adjustmentPaymentDetails);
                    }
                    else
                    {
                        // When the collection is missing, adjustmentPaymentDetails stays null and
                        // the Debug result stops the later sections only if it marks retVal as
                        // unsuccessful.
                        retVal += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Debug, "NULL Adjustment Collection object in RenderSummaryTab().");
                    }

                    if (retVal.IsSuccess)
                    {
                        retVal += RenderSummaryAdjustmentStatusSection(p_dynamicGUI, p_lineItemType, adjustmentPaymentDetails);
                    }

                    if (retVal.IsSuccess)
                    {
                        p_dynamicGUI.SetParent(m_SWAP_SUMMARYGroupArea);
                        if (p_lineItemType.Equals("CreditAdjustmentType"))
                        {
                            // Both amount steps run and their results are accumulated before the
                            // single check that guards the information section.
                            retVal += GetAppliedAmountAgainstAdjustment(lineItem.AccountTransactions, adjustmentPaymentDetails, p_lineItemType);
                            retVal += GetOtherAmountAgainstAdjustment(lineItem.AccountTransactions, adjustmentPaymentDetails, p_lineItemType);

                            if (retVal.IsSuccess)
                            {
                                retVal += RenderSummaryCreditAdjustmentInformationSection(p_dynamicGUI, adjustmentPaymentDetails);
                            }
                        }
                        else
                        {
                            retVal += RenderSummaryInformationSection(p_dynamicGUI, lineItem);
                        }
                    }
                }
                else
                {
                    retVal += RenderSummaryStatusSection(p_dynamicGUI);
                }
            }


            return retVal;
        }

        #endregion

        #region Deposit Adjustment Credit/Debit

        /// <summary>
        /// Follows GenerateCreditDebitAdjustment using deposit transactions and the
        /// m_DEPOSITADJUSTMENTS collection. Unlike that method, it renders nothing when no keys are
        /// found, and credit deposits only compute the applied amount.
        /// </summary>
        Result GenerateDepositAdjustment(DynamicGUI p_dynamicGUI, string p_lineItemType)
        {
            Result retVal = Result.Success;
            ILineItem lineItem = this.CompList.GetByID("LineItem") as ILineItem;
            DataTable adjustmentPaymentDetails = null;
            ArrayList adjustmentKeys = new ArrayList();

            retVal += GetDepositAdjustmentKey(lineItem.DepositTransactions, out adjustmentKeys);
            // A failed key collection or an empty key list returns at once with nothing rendered.
            if (retVal.IsSuccess && adjustmentKeys.Count > NullDefault.IntDefault)
            {
                IDepositAdjustmentCollection adjustmentCollection = this.CompList.GetByID(m_DEPOSITADJUSTMENTS) as IDepositAdjustmentCollection;

                if (adjustmentCollection != null)
                {
                    retVal += adjustmentCollection.LoadDepositAdjustmentDetailsForLineItem(adjustmentKeys, ref adjustmentPaymentDetails);
                }
                else
                {
                    retVal += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Debug, "NULL Deposit Adjustment Collection object in RenderSummaryTab().");
                }

                if (retVal.IsSuccess)
                {
                    retVal += RenderSummaryDepositAdjustmentStatusSection(p_dynamicGUI, p_lineItemType, adjustmentPaymentDetails);
                }

                if (retVal.IsSuccess)
                {
                    p_dynamicGUI.SetParent(m_SWAP_SUMMARYGroupArea);
                    if (p_lineItemType.Equals("CreditDepositAdjustmentType"))
                    {
                        retVal += GetAppliedAmountAgainstDepositAdjustment(lineItem.DepositTransactions, adjustmentPaymentDetails, p_lineItemType);
                        if (retVal.IsSuccess)
                        {
                            retVal += RenderSummaryCreditDepositAdjustmentInformationSection(p_dynamicGUI, adjustmentPaymentDetails);
                        }
                    }
                    else
                    {
                        retVal += RenderSummaryInformationSection(p_dynamicGUI, lineItem);
                    }
                }
            }

            return retVal;
        }

        #endregion

        #region Deposit Charge

        /// <summary>
        /// Returns the distinct deposit charge keys from the transactions, skipping key value 1. If
        /// the collection is empty it is loaded first; the load result is accumulated, but
        /// iteration continues regardless. An exception becomes a FAILEDOperation result, and the
        /// keys gathered before it stay in the list.
        /// </summary>
        Result GetDepositChargeKey(IDepositTransactionCollection depositTransactions, out ArrayList depositChargeKey)
        {
            Result retVal = Result.Success;
            depositChargeKey = new ArrayList();
            try
            {
                if (depositTransactions.Count == NullDefault.IntDefault)
                {
                    retVal += depositTransactions.Load();
                }

                foreach (IDepositTransaction depositTransaction in depositTransactions)
                {
                    // ArrayList.Contains compares the boxed ints by value, so duplicates are
                    // dropped. Example: charge keys 5, 1, 5, 7 yield [5, 7].
                    if (depositTransaction.DepositCharge.DepositChargeKey != 1
                        && !depositChargeKey.Contains(depositTransaction.DepositCharge.DepositChargeKey))
                    {
                        depositChargeKey.Add(depositTransaction.DepositCharge.DepositChargeKey);
                    }
                }
            }
            catch (Exception ex)
            {
                retVal += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Debug, ex.Message);
            }

            return retVal;
        }

        /// <summary>
        /// Loads charge details only when at least one key was found, but still adds the deposit
        /// charge group area and swaps in the charge grid user control, even with zero keys. A
        /// missing m_DEPOSITCHARGES component produces a Debug result and no grid.
        /// </summary>
        Result RenderDepositDetails(DynamicGUI p_objDynamicGUI, ILineItem p_objLineItem)
        {
            Result retVal = Result.Success;
            ArrayList depositChargeKeys = new ArrayList();

            retVal += GetDepositChargeKey(p_objLineItem.DepositTransactions, out depositChargeKeys);
            if (retVal.IsSuccess)
            {
                IDepositChargeCollection depositCharges = this.CompList.GetByID(m_DEPOSITCHARGES) as IDepositChargeCollection;
                if (depositCharges != null)
                {
                    if (depositChargeKeys.Count > NullDefault.IntDefault)
                    {
                        retVal += depositCharges.LoadDepositChargesDetails(depositChargeKeys);
                    }

                    if (retVal.IsSuccess)
                    {
                        p_objDynamicGUI.SetParent(m_SWAP_SUMMARYGroupArea);
                        retVal += CreateDynamicGroupArea(p_objDynamicGUI, "gaSummaryDepositChargeGrid", "", "");

                        p_objDynamicGUI.SetParent("gaSummaryDepositChargeGrid");
                        /// Added UserControlContainer.
                        UserControlContainer uccUserControlContainer = new UserControlContainer();
                        uccUserControlContainer.ID = "uccForSummaryDepositCharge";
                        uccUserControlContainer.ResizesToContent = true;
                        uccUserControlContainer.FollowsBottomEdge = false;
                        uccUserControlContainer.FollowsRightEdge = false;
                        uccUserControlContainer.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);
                        retVal += p_objDynamicGUI.AddUserContrlContainer(uccUserControlContainer);
                        // As with the payment grid, the container must be added before SwapView
                        // loads the control into it by its decorated name.
                        retVal += SwapView(GetDecoratedName("uccForSummaryDepositCharge"), PagePath + "/LineItemInfoviewerDepositChargeGridSwap.ascx");
                    }
                }
                else
                {
                    retVal += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Debug, " Not able to allocate memory to Deposit Charge object in RenderDepositDetails().");
                }
            }
            return retVal;
        }

        #endregion

        #region Deposit Adjustment

        /// <summary>
        /// Collects distinct deposit adjustment keys in transaction order. Unlike
        /// GetDepositChargeKey, it never loads the collection and excludes no key value, so an
        /// empty collection yields an empty list. Example: keys 3, 3, 8 give [3, 8]. Exceptions
        /// become FAILEDOperation results, and the keys gathered before the exception are kept.
        /// </summary>
        Result GetDepositAdjustmentKey(IDepositTransactionCollection p_objDepositTransactions, out ArrayList p_arrDepositAdjustmentKey)
        {
            Result retVal = Result.Success;
            p_arrDepositAdjustmentKey = new ArrayList();
            try
            {
                foreach (IDepositTransaction depositTransaction in p_objDepositTransactions)
                {
                    if (!p_arrDepositAdjustmentKey.Contains(depositTransaction.DepositAdjustment.DepositAdjustmentKey))
                    {
                        p_arrDepositAdjustmentKey.Add(depositTransaction.DepositAdjustment.DepositAdjustmentKey);
                    }
                }
            }
            catch (Exception ex)
            {
                retVal += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Debug, ex.Message);
            }
            return retVal;
        }

        #endregion
    }
}
