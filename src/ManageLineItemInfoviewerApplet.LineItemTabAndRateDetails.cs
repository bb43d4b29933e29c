/*
 * Builds the line item tab of the billing info viewer applet and the detail panel for each line
 * item rate. RenderLineItemTab reads the "LineItem" component from CompList and adds sections in
 * order under the group area named by m_SWAP_LINEITEMGroupArea. First come balances, then
 * information, then RenderOther. RenderOther splits account transactions into payment, adjustment
 * and credit keys and renders the payments grid, then the credit adjustment grid. All sections
 * share one DynamicGUI, whose current parent decides where each new control lands, so callers
 * reset the parent before each section. RenderRateTableDetails uses CanShowRateDays,
 * IsShowDayBetweenReads, GetConversionFactor and CheckUnitType to choose which rate values,
 * tooltips and unit conversions to show.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Security.Session;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.ListSource;
using Welririx.Resources.RateTable;
using Welririx.Common.Resources.ControlData.Sort;
using ControlDataField = Welririx.Common.Resources.ControlData.Field;
using ControlDataCollection = Welririx.Common.Resources.ControlData.Collection;
using Welririx.UI.Web.Controls.LocatorControls;
using Welririx.UI.Web.Binders;
using Welririx.UI.Web.ListSearch;

namespace Welririx.Billing
{
    public partial class ManageLineItemInfoviewerApplet : InfoViewerApplet
    {
        /// <summary>
        /// Renders the LineItem Payments Grid Section Group Area
        /// </summary>
        /// <param name="p_dynamicGUI">DynamicGUI</param>
        /// <param name="p_payKeys">ArrayList</param>
        /// <returns>Welririx.Core.Result</returns>
        Result RenderLineItemPaymentsGridSection(DynamicGUI p_dynamicGUI, ArrayList p_payKeys)
        {
            // The line item is looked up in the applet's component list by the fixed ID
            // "LineItem", the same lookup the other render methods use, so every section describes
            // the same object.
            Result result = Result.Success;
            ILineItem lineItem = CompList.GetByID("LineItem") as ILineItem;
            string strPendingType = NullDefault.StringDefault;
            // Only InCollection and WrittenOff produce a status label; any other pending type
            // leaves the default string, and the PAYMENT status area below is not created.
            if (lineItem.PendingType == LineItemPendingStatus.InCollection)
                strPendingType = "In Collection";
            else if (lineItem.PendingType == LineItemPendingStatus.WrittenOff)
                strPendingType = "Written Off";

            //first title= payment status. if line item has no payment
            //skip title
            if (strPendingType != NullDefault.StringDefault)
            {
                // The status template is added only if creating its group area succeeded.
                result += this.CreateDynamicGroupArea(p_dynamicGUI, "gaLineItemPayments", "32x32_PaymentStatus.gif", "PAYMENT");
                if (result.IsSuccess)
                {
                    p_dynamicGUI.SetParent("gaLineItemPayments");
                    result += this.CreateDynamicTemplate(p_dynamicGUI, 500, "Collection", strPendingType);
                    // The parent goes back to the tab's root group area so that the payments grid
                    // area created next sits beside the status area, not inside it.
                    p_dynamicGUI.SetParent(m_SWAP_LINEITEMGroupArea);
                }
            }
            // The PAYMENTS grid area and its container are always created, even when there are no
            // payment keys, so the swap view is loaded whatever the count.
            result += this.CreateDynamicGroupArea(p_dynamicGUI, "gaLineItemPaymentsGrid", "32x32_PaymentStatus.gif", "PAYMENTS");
            p_dynamicGUI.SetParent("gaLineItemPaymentsGrid");
            
            // The container grows with its content but is not pinned to the bottom or right edge;
            // its width comes from the m_HEIGHT_LINEITEM_INFOVIEWERPage field.
            UserControlContainer container = new UserControlContainer();
            container.ID = "uccPaymentUserControlContainer";
            container.ResizesToContent = true;
            
            container.FollowsBottomEdge = false;
            container.FollowsRightEdge = false;
            container.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);
            result += p_dynamicGUI.AddUserContrlContainer(container);
            // The swap view finds its target by the container's decorated ID, so the container
            // must be added to the GUI before this call.
            result += this.SwapView(GetDecoratedName("uccPaymentUserControlContainer"), this.PagePath + "/LineItemInfoviewerLineItemTabPaymentsGridSwap.ascx");
            // Grid rows are filled only when at least one payment key was found; otherwise the
            // grid control is loaded but left empty.
            if (p_payKeys.Count > NullDefault.IntDefault)
            {
                result += PopulatePaymentGrid(lineItem.AccountTransactions, p_payKeys);
            }

            return result;
        }        
        /// <summary>
        /// Renders the LineItem Tab.
        /// </summary>
        /// <returns>Welririx.Core.Result</returns>
        Result RenderLineItemTab()
        {
            Result result = Result.Success;
            // The tab's root group area is found by the name in m_SWAP_LINEITEMGroupArea; if it is
            // missing, nothing is rendered and a NOTFOUNDControl error result is returned.
            GroupArea topGroupArea = FindControl(m_SWAP_LINEITEMGroupArea) as GroupArea;

            if (topGroupArea != null)
            {
                DynamicGUI dynamicGUI = new DynamicGUI(topGroupArea);
                dynamicGUI.SetParent(m_SWAP_LINEITEMGroupArea);
                // The line item type is read from session through a state key and passed to the
                // information section and to RenderOther, which hands it to the credit adjustment
                // grid.
                string lineItemType = GetStringSessionValue(this.GetStateValue(_SVLINEITEMTYPE));

                ILineItem lineItem = CompList.GetByID("LineItem") as ILineItem;
                if (lineItem != null)
                {
                    // Balances are skipped for cashier payment pending and proration template
                    // setups; every other setup type shows them first.
                    if (lineItem.LineItemSetup.TypeIndicator != LineItemSetupTypeIndicator.CashierPaymentPending &&
                       lineItem.LineItemSetup.TypeIndicator != LineItemSetupTypeIndicator.ProrationTemplate)
                    {
                        result += this.RenderLineItemBalancesSection(dynamicGUI);
                    }

                    // Each later section runs only while the accumulated result is still a
                    // success, so the first failure stops the remaining sections from rendering.
                    if (result.IsSuccess)
                    {
                        // The parent is reset because the balances section may leave it pointing
                        // at its own group area.
                        dynamicGUI.SetParent(m_SWAP_LINEITEMGroupArea);
                        result += this.RenderLineItemInformationSection(dynamicGUI, lineItemType);
                    }

                    // Cashier payment pending line items get no payments or adjustment grids;
                    // proration templates still get them, unlike the balances rule above.
                    if (result.IsSuccess && lineItem.LineItemSetup.TypeIndicator != LineItemSetupTypeIndicator.CashierPaymentPending)
                    {
                        result += this.RenderOther(dynamicGUI, lineItemType);
                    }

                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL LineItem Component in RenderLineItemTab().");
                }

            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Group Area not Found  in RenderSummaryGroupArea().");
            }

            return result;
        } // end RenderLineItemTab       

        /// <summary>
        /// Retrieve Line Item Credit Adjustment Grid and 
        /// payment grid details for Pay Keys
        /// </summary>
        /// <param name="p_dynamicGUI">DynamicGUI</param>
        /// <returns>Welririx.Core.Result</returns>
        Result RenderOther(DynamicGUI p_dynamicGUI, string p_lineItemType)
        {
            Result result = Result.Success;
            ILineItem lineItem = CompList.GetByID("LineItem") as ILineItem;
            if (lineItem != null)
            {
                p_dynamicGUI.SetParent(m_SWAP_LINEITEMGroupArea);
                // Grids are built only when the line item has account or deposit transactions;
                // with neither, nothing is added and the result stays Success.
                if (lineItem.AccountTransactions.Count > NullDefault.IntDefault || lineItem.DepositTransactions.Count > NullDefault.IntDefault)
                {
                    ArrayList payKeys, adjKeys, crdKeys;
                    // A new account transaction collection is created from the
                    // m_ACCOUNTTRANSACTIONSMoniker moniker for the current user. It is passed to
                    // GetPayKeyAndAdjustmentKey, which returns the payment, adjustment and credit
                    // key lists through out parameters.
                    IAccountTransactionCollection accTranCollection  = NewComponent(m_ACCOUNTTRANSACTIONSMoniker, CurrentUser) as IAccountTransactionCollection;
                                        
                    if (accTranCollection != null)
                    {
                        result += this.GetPayKeyAndAdjustmentKey(accTranCollection, out payKeys, out adjKeys, out crdKeys);
                        if (result.IsSuccess)
                        {
                            result += this.RenderLineItemPaymentsGridSection(p_dynamicGUI, payKeys);
                        }

                        if (result.IsSuccess)
                        {
                            // The parent is reset because the payments section leaves it set to
                            // its own grid area.
                            p_dynamicGUI.SetParent(m_SWAP_LINEITEMGroupArea);
                            result += this.RenderLineItemCreditAdjustmentGridSection(p_dynamicGUI, accTranCollection, adjKeys, crdKeys, p_lineItemType);
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Not able to allocate memory to Account Transaction Collection object in RenderLineItemTab().");
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL LineItem Component in RenderLineItemTab().");
            }
            return result;
        } // end RenderOther

        /// <summary>
        /// The step helpers each read one tier value by step index from a calculation detail or a
        /// rate table detail. The decimal ones convert the value through Converter, and
        /// GetStepCharge and GetStepUsage return the accessor's value unchanged.
        /// </summary>
        decimal GetStepCharge(int step, ICalculationDetail calculationDetail)
        {
            return calculationDetail.GetStepChargeAmount(step);
        }

        decimal GetProratedStep(int step, ICalculationDetail calculationDetail)
        {
            return Converter.ConvertToDecimal(calculationDetail.GetProratedStepUnits(step)); 
        }

        decimal GetNonProratedStep(int step, IRateTableDetail rateTableDetail)
        {
            return Converter.ConvertToDecimal(rateTableDetail.GetStepUsage(step)); 
        }

        decimal GetStepRate(int step, IRateTableDetail rateTableDetail)
        {
            return Converter.ConvertToDecimal(rateTableDetail.GetStepRate(step));
        }

        double GetStepUsage(int step, ICalculationDetail calculationDetail)
        {
            return calculationDetail.GetStepUsage(step);
        }

        /// <summary>
        /// This builds one rate's detail panel: a new group area is placed at position 0,0 inside
        /// outerGroupArea and gets one labelled template for each value that is set. billableUsage
        /// is used only as text in the units tooltip.
        /// </summary>
        Result RenderRateTableDetails(DynamicGUI dynamicGUI, GroupArea outerGroupArea, ILineItemRate lineItemRate, string billableUsage, string count, int lineItemRatesCount)
        {
            Result result = Result.Success;
            String displayText = NullDefault.StringDefault;
            String tooltip = NullDefault.StringDefault;
            String imageUrl = NullDefault.StringDefault;
            string groupAreaName = "gaRateTableDetails" + count;

            // The group area name and most template IDs carry the count suffix, so several rate
            // panels on one tab get distinct control IDs.
            GroupArea tempGroupArea = CreateDynamicGroupArea(groupAreaName, displayText, imageUrl, 50);
            tempGroupArea.Style.Add("left", "0px");
            tempGroupArea.Style.Add("top", "0px");
            outerGroupArea.PositionedControls.AddAtPosition(tempGroupArea, 0, 0);

            // Minimum rate types skip the dates, type, usage and units lines, but the rate per
            // unit, charge limits, day counts and proration lines below are still checked for
            // them.
            if (lineItemRate.CalculationDetail.RateTableDetail.RateType != RateTableRateType.Minimum)
            {
                dynamicGUI.SetParent(groupAreaName);

                if (lineItemRate.CalculationDetail.EffectiveDate != NullDefault.DateTimeDefault)
                {
                    dynamicGUI.SetParent(groupAreaName);
                    result += this.CreateDynamicTemplate(dynamicGUI, 200, "ttEffectiveDate" + count, "Effective " + lineItemRate.CalculationDetail.EffectiveDate.ToShortDateString());
                }

                if (lineItemRate.CalculationDetail.EffectiveToDate != NullDefault.DateTimeDefault)
                {
                    DateTime effectiveToDate = lineItemRate.CalculationDetail.EffectiveToDate;

                    // An end date whose year is 1900 is not shown, in addition to the null default
                    // date checked above.
                    if (effectiveToDate.Year != 1900)
                    {
                        dynamicGUI.SetParent(groupAreaName);
                        result += this.CreateDynamicTemplate(dynamicGUI, 200, "ttEffectiveToDate" + count, "Effective To " + lineItemRate.CalculationDetail.EffectiveToDate.ToShortDateString());
                    }
                }

                // Base rate types get no type line; every other type shows its enum value as text.
                if (lineItemRate.CalculationDetail.RateTableDetail.RateType != RateTableRateType.Base)
                {
                    dynamicGUI.SetParent(groupAreaName);
                    result += this.CreateDynamicTemplate(dynamicGUI, 200, "ttNodeType" + count, Converter.CastToString(lineItemRate.CalculationDetail.RateTableDetail.RateType));
                }

                //added for base on consumption
                dynamicGUI.SetParent(groupAreaName);

                // Percentage rates show both the base billable usage and the total billable usage,
                // each with a tooltip naming its source.
                if (lineItemRate.CalculationDetail.RateTableDetail.RateType == RateTableRateType.Percentage)
                {
                    string usageTooltip = "     Base Usage: " + lineItemRate.CalculationDetail.BaseBillableUsage + " ( based on AAC consumption )  ";
                    result += this.CreateDynamicTemplateWithToolTip(dynamicGUI, 200, "ttBaseBillableUsage" + count, "Base Usage " + lineItemRate.CalculationDetail.BaseBillableUsage, usageTooltip);
                    dynamicGUI.SetParent(groupAreaName);
                    usageTooltip = "     Billable Usage: " + lineItemRate.CalculationDetail.TotalBillableUsage + " ( based on meter usage )";
                    result += this.CreateDynamicTemplateWithToolTip(dynamicGUI, 200, "ttActualBillableUsage" + count, "Billable Usage " + lineItemRate.CalculationDetail.TotalBillableUsage, usageTooltip);
                }

                dynamicGUI.SetParent(groupAreaName);
                double unitsPerRate = lineItemRate.CalculationDetail.ConvertedUnits;

                string uom = "";
                double conversionFactor = 0;

                // This picks the unit name used in the formula: the one-off charge's unit when its
                // key is above 1, otherwise Square Feet or Cubic Feet, depending on whether the
                // calculation detail's unit is listed among the configured area units.
                if (lineItemRate.OneoffCharge.OneoffChargeKey > 1)
                {
                    uom = lineItemRate.OneoffCharge.UnitOfMeasure;
                }
                else
                {
                    bool isAreaUnit = CheckUnitType(lineItemRate.CalculationDetail.UnitOfMeasure);
                    if (isAreaUnit)
                        uom = "Square Feet";
                    else
                        uom = "Cubic Feet";                    
                }

                string unitOfMeasure =
                    lineItemRate.CalculationDetail.UnitOfMeasure;
                // When the calculation detail has no unit, the rate table detail's UOM becomes the
                // conversion target.
                if (unitOfMeasure == NullDefault.StringDefault)
                    unitOfMeasure = lineItemRate.CalculationDetail.RateTableDetail.UOM;

                // A failed conversion is recorded as an error result instead of being thrown.
                // conversionFactor then stays 0, and rendering goes on, so the tooltip shows a
                // factor of 0.
                try
                {
                    conversionFactor = GetConversionFactor(uom, unitOfMeasure);
                }
                catch (Exception ex)
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, 
                                                                     "Invalid UOM found or other exception: " + ex.Message);
                }

                // Percentage rates append a percentage formula to the tooltip. Other rates replace
                // it with the units formula: with billableUsage 500, uom Cubic Feet, factor 2,
                // RatePerUnit 100 and ConvertedUnits 10, it reads "( 500 Cubic Feet * 2 ) / 100 =
                // 10" followed by the unit and an explanation.
                if (lineItemRate.CalculationDetail.RateTableDetail.RateType == RateTableRateType.Percentage)
                {
                    tooltip += "     Percentage: ( " + billableUsage + "[ meter usage ] / " + lineItemRate.CalculationDetail.BaseBillableUsage + " [ AAC based base usage ] ) * 100 = " + Math.Round(unitsPerRate, 2) + "% ";
                }
                else
                {
                    tooltip = "( " + billableUsage + " " + uom + " * " + Converter.CastToString(conversionFactor) + " ) / " + lineItemRate.CalculationDetail.RatePerUnit + " = " + Math.Round(unitsPerRate, 2) + " " + lineItemRate.CalculationDetail.UnitOfMeasure + " ) Represents: (Calculation Detail Billable Usage * Conversion Factor) / RPU = Calculation Detail Usage Units where the Result is rounded to two decimal places.";
                }

                // For a deposit charge with a key above 1, the tooltip is reset to the default
                // string, so the formula text is dropped.
                if (lineItemRate.DepositCharge.DepositChargeKey > 1)
                {
                    tooltip = NullDefault.StringDefault;
                }

                // The same control ID is used in both branches; only the label changes, and
                // ConvertedUnits is rounded to two decimals, so 12.345 shows as 12.35 (banker's
                // rounding applies at midpoint values).
                if (lineItemRate.CalculationDetail.RateTableDetail.RateType == RateTableRateType.Percentage)
                {
                    result += this.CreateDynamicTemplateWithToolTip(dynamicGUI, 200, "ttBillableUsage" + count, "Usage Percentage " + Math.Round(lineItemRate.CalculationDetail.ConvertedUnits, 2), tooltip);
                }
                else
                {
                    result += this.CreateDynamicTemplateWithToolTip(dynamicGUI, 200, "ttBillableUsage" + count, "Units " + Math.Round(lineItemRate.CalculationDetail.ConvertedUnits, 2), tooltip);
                }
            }

            // The rate per unit line appears when it differs from the integer null default. Its
            // tooltip explains step division when converted units are positive; when they are zero
            // or negative, it explains the negative consumption credit instead.
            if (lineItemRate.CalculationDetail.RatePerUnit != NullDefault.IntDefault)
            {
                if (lineItemRate.CalculationDetail.ConvertedUnits > 0)
                {
                    tooltip = "Divides converted units into whole parts for tiered step processing. Example: 1 unit could represent 100 gallons.";
                }
                else
                {
                    tooltip = "In case of Negative Consumption this value represents number of Rate Table Details credited (Average Usage / Number Details) = Usage Credit per Detail";
                }

                dynamicGUI.SetParent(groupAreaName);
                result += this.CreateDynamicTemplateWithToolTip(dynamicGUI, 200, "ttRatePerUnit" + count, "Rate Per Unit " + Converter.CastToString(lineItemRate.CalculationDetail.RatePerUnit), tooltip);
            }

            // The minimum and maximum charge lines each appear only when that limit differs from
            // the decimal null default.
            if (lineItemRate.CalculationDetail.MinimumCharge != NullDefault.DecimalDefault)
            {
                dynamicGUI.SetParent(groupAreaName);
                result += this.CreateDynamicTemplate(dynamicGUI, 200, "ttMinimumCharge" + count, "Minimum Charge " + Converter.CastToString(lineItemRate.CalculationDetail.MinimumCharge));
            }

            if (lineItemRate.CalculationDetail.MaximumCharge != NullDefault.DecimalDefault)
            {
                dynamicGUI.SetParent(groupAreaName);
                result += this.CreateDynamicTemplate(dynamicGUI, 200, "ttMaximumCharge" + count, "Maximum Charge " + Converter.CastToString(lineItemRate.CalculationDetail.MaximumCharge));
            }

            // Prorated-base rates show service days over standard cycle days, for example "Service
            // Days 15 / 30". The control ID is built from LineItemRateKey, not from count.
            if (lineItemRate.CalculationDetail.RateTableDetail.IsProrateBase)
            {
                tooltip = this.LoadLocalString("ServiceDaysToolTip", new string[0]);
                string serviceDays = "Service Days " + Converter.CastToString(lineItemRate.CalculationDetail.NumberServiceDays)
                    + " / " + Converter.CastToString(lineItemRate.CalculationDetail.StandardCycleDays);
                dynamicGUI.SetParent(groupAreaName);
                result += this.CreateDynamicTemplateWithToolTip(dynamicGUI, 200, "Service Days " + Converter.CastToString(lineItemRate.LineItemRateKey), serviceDays, tooltip);
            }

            // Rate Days appear when they are set and either fewer than the service days (for
            // example 20 of 30) or allowed by CanShowRateDays for a usage rate.
            if (lineItemRate.CalculationDetail.NumberUsageDays != NullDefault.IntDefault
                    && (lineItemRate.CalculationDetail.NumberUsageDays < lineItemRate.CalculationDetail.NumberServiceDays ||
                        CanShowRateDays(lineItemRate)))
            {
                dynamicGUI.SetParent(groupAreaName);
                result += this.CreateDynamicTemplateWithToolTip(dynamicGUI, 200, "ttUsagesDay" + count, "Rate Days " + Converter.CastToString(lineItemRate.CalculationDetail.NumberUsageDays),
                                         this.LoadLocalString("RateDaysToolTip", new string[0]));
            }

            // Days Between Reads uses the same test as CanShowRateDays, so the decision here and
            // the one for Rate Days stay consistent.
            if (IsShowDayBetweenReads(lineItemRate))
            {
                dynamicGUI.SetParent(groupAreaName);
                result += this.CreateDynamicTemplateWithToolTip(dynamicGUI, 200, "ttDaysBetweenReads" + count, "Days Between Reads " + Converter.CastToString(lineItemRate.CalculationDetail.DaysBetweenReads),
                                                 this.LoadLocalString("DaysBetweenReadsToolTip", new string[0]));
            }

            if (lineItemRate.CalculationDetail.StandardCycleDays != NullDefault.IntDefault)
            {
                dynamicGUI.SetParent(groupAreaName);
                result += this.CreateDynamicTemplateWithToolTip(dynamicGUI, 200, "ttStandardCycle" + count, "Standard Cycle Days " + Converter.CastToString(lineItemRate.CalculationDetail.StandardCycleDays),
                                         this.LoadLocalString("StandardCycleDaysToolTip", new string[0]));
            }

            // Each rate ends with a proration line: it reads "Is Proratable" when either the base
            // or the steps can be prorated, and "Cannot Be Prorated" otherwise.
            string proratedInString = NullDefault.StringDefault;
            if (lineItemRate.CalculationDetail.RateTableDetail.IsProrateBase || lineItemRate.CalculationDetail.RateTableDetail.IsProrateSteps)
            {
                proratedInString = "Is Proratable";
            }
            else
            {
                proratedInString = "Cannot Be Prorated";
            }

            if (proratedInString != NullDefault.StringDefault)
            {
                dynamicGUI.SetParent(groupAreaName);
                result += this.CreateDynamicTemplate(dynamicGUI, 200, "ttProrated" + count, proratedInString);
            }

            return result;
        }  // end RenderRateTableDetails

        /// <summary>
        /// Can the show rate days.
        /// </summary>
        /// <param name="lineItemRate">The line item rate.</param>
        /// <returns></returns>
        private bool CanShowRateDays(ILineItemRate lineItemRate)
        {
            // This is true only when no days-between-reads line is shown, steps are prorated for a
            // rate change, UseForProrating equals 1, and the rate type is Usage. By this path,
            // Rate Days is never added next to Days Between Reads.
            return !IsShowDayBetweenReads(lineItemRate) &&
                            lineItemRate.CalculationDetail.IsProrateStepsRateChange &&
                            lineItemRate.CalculationDetail.UseForProrating == 1 &&
                            lineItemRate.CalculationDetail.RateTableDetail.RateType == RateTableRateType.Usage;
        } // end CanShowRateDays

        /// <summary>
        /// Is there a valid Days Between read?
        /// </summary>
        /// <param name="lineItemRate">The line item rate.</param>
        /// <returns></returns>
        private bool IsShowDayBetweenReads(ILineItemRate lineItemRate)
        {
            // Example with 30 standard cycle days: 28 days between reads is shown; 33 is shown
            // only when the rate table detail uses overage; exactly 30, or the null default, is
            // not shown.
            return lineItemRate.CalculationDetail.DaysBetweenReads != NullDefault.IntDefault && 
                 (lineItemRate.CalculationDetail.DaysBetweenReads < lineItemRate.CalculationDetail.StandardCycleDays ||
                     (lineItemRate.CalculationDetail.DaysBetweenReads > lineItemRate.CalculationDetail.StandardCycleDays && lineItemRate.CalculationDetail.RateTableDetail.UseOverage));
        } // end IsShowDayBetweenReads
        
        /// <summary>
        /// Gets the conversion factor.
        /// </summary>
        /// <param name="p_UOM">The p_ UOM.</param>
        /// <param name="p_unitOfMeasure">The p_unit of measure.</param>
        /// <returns></returns>
        double GetConversionFactor(string p_UOM, string p_unitOfMeasure)
        {
            // This converts one unit of p_UOM into p_unitOfMeasure, so the factor is the number of
            // target units per source unit. The area or volume family is chosen from
            // p_unitOfMeasure alone. Any exception from the config lookups or Convert reaches the
            // caller, and RenderRateTableDetails catches it.
            double factor = NullDefault.DoubleDefault;
            bool isAreaUnit = CheckUnitType(p_unitOfMeasure);

            if (isAreaUnit)
            {
                factor = UnitOfMeasure.Convert(1,
                    ServerApplication.UnitsOfMeasureConfig.GetAreaUnit(p_UOM),//Square Feet
                    ServerApplication.UnitsOfMeasureConfig.GetAreaUnit(p_unitOfMeasure));
            }
            else
            {
                factor = UnitOfMeasure.Convert(1,
                    ServerApplication.UnitsOfMeasureConfig.GetVolumeUnit(p_UOM),//Cubic Feet
                    ServerApplication.UnitsOfMeasureConfig.GetVolumeUnit(p_unitOfMeasure));
            }
            return factor;
        } // end GetConversionFactor


        /// <summary>
        /// Method to work out which UOM type we are currently calculating.
        /// </summary>
        /// <param name="p_unitOfMeasure">The p_ unit of measure.</param>
        /// <returns></returns>
        bool CheckUnitType(string p_unitOfMeasure)
        {
            bool isAreaUnit = NullDefault.BoolDefault;
            // The unit is matched against the keys of the configured AREA unit dictionary with
            // Equals. A null or unlisted unit, or an empty dictionary, gives false, and callers
            // then treat the unit as a volume.
            IDictionary dictionary = ServerApplication.UnitsOfMeasureConfig.GetUnits("AREA");

            foreach (DictionaryEntry item in dictionary)
            {
                if (item.Key.Equals(p_unitOfMeasure))
                {
                    isAreaUnit = true;
                    break;
                }
            }
            return isAreaUnit;
        } // end CheckUnitType
    } // end ManageLineItemInfoviewerApplet
}
