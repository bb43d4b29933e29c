/*
 * Renders the rate table part of a line item info viewer for one line item rate.
 * RenderRateTableDetailSection is the entry point. It builds a title from the rate's hierarchy
 * node and, when the line item has several rates, adds a grid group area. It then adds a detail
 * group area under m_SWAP_RATETABLEGroupArea and fills it in one of two ways. Stepped rate types
 * get the rate details plus a per-step table from RenderRateTableDetailSteps. Constant and
 * PercentageOfBaseMeterCharges rates get short effective-date, service-day and proration lines.
 * Results are combined with + along the way. Because dynamicGUI's current parent decides where new
 * templates land, each stage sets it before it adds anything.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq;
using System.Text.RegularExpressions;

using Welririx.Foundation;
using Welririx.User;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.License;
using Welririx.Persistence;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.GISWeb;
using Welririx.FoundationWeb;
using Welririx.Ext;
using Welririx.Framework.Feature.FeatureSetup;
using Welririx.Framework.Feature.Operational;
using Welririx.Framework.Feature.Workflow;
using Welririx.Framework.Feature.User.UserCfg;
using Welririx.Resources.RateTable;
using Welririx.Billing;
using Welririx.Framework;
using Label = Welririx.UI.Web.Controls.Label;

namespace Welririx.Billing
{
    // Description: LineItem InfoViewerApplet.
    // Business Object: LineItem
    public partial class ManageLineItemInfoviewerApplet : InfoViewerApplet
    {
        /// <summary>
        /// Builds a grid of labels and edit boxes for the rate's steps inside a new group area. Row
        /// 0 holds the column headers, each step goes on its own row below, and a total row follows
        /// the steps. The count suffix keeps control ids unique per rate. An error is added to the
        /// result only when RateTableDetail is null.
        /// </summary>
        private Result RenderRateTableDetailSteps(DynamicGUI dynamicGUI,
                                                  GroupArea outerGroupArea,
                                                  ILineItemRate lineItemRate, String count)
        {
            Result result = Result.Success;

            GroupArea gaRateDetailTable = CreateDynamicGroupArea("gaRateTableDetailSteps" + count, "", "", 50);
            gaRateDetailTable.Style.Add("left", "270px");
            gaRateDetailTable.Style.Add("top", "5px");
            gaRateDetailTable.CssClass = "LineItemInfoViewerGroupArea";
            // Add the GroupArea under the outer GroupArea at position (1,0)
            outerGroupArea.PositionedControls.AddAtPosition(gaRateDetailTable, 1, 0);

            //
            // Let's set the current GroupArea where we want to start dyncreating templates,
            //
            dynamicGUI.SetParent("gaRateTableDetailSteps" + count);

            // iCol is the column cursor. It is raised after each header and cell is placed, and
            // reset at the start of every step row, so the header and step columns line up.
            int iCol = NullDefault.IntDefault;

            // These non-breaking spaces are put before both lines of the quantity header so the
            // two-line text is indented inside its 140-pixel label.
            String quantityLabel = "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" +
                                     "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";

            // Only per-usage-unit deposit charges get the extra leading quantity column. Every
            // later column shifts one place to the right in that case.
            if (lineItemRate.DepositCharge.DepositChargeKey == (long)enumDepositChargeDepositChargeKey.PerUsageUnit)
            {
                String rateType = Converter.CastToString(lineItemRate.CalculationDetail.RateTableDetail.RateType);
                // With IgnorePatternWhitespace the spaces and line breaks in the pattern are
                // ignored. The three alternatives match the point before a capital that starts a
                // lowercase run after other capitals, the point before any capital that follows a
                // non-capital, and the point where a letter is followed by a non-letter. A space
                // is inserted at each of these points.
                Regex r = new Regex(@"(?<=[A-Z])(?=[A-Z][a-z]) |
                                     (?<=[^A-Z])(?=[A-Z]) |
                                     (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);
                rateType = r.Replace(rateType, " ");
                // The header is split at the first inserted space. For example, "TwoWordsHere"
                // becomes "Two Words Here", so "Two" goes on the first bold line and "Words Here"
                // on the second. Substring relies on IndexOf finding a space here.
                int location = rateType.IndexOf(" ", 0);
                rateType = quantityLabel + "<B>" + rateType.Substring(0, location) + "<br>" +
                                   quantityLabel + rateType.Substring(location + 1) + "</B>";
                Label lblQuantity = CreateLabel("lblQuantity" + count, rateType, "", 140);
                gaRateDetailTable.PositionedControls.AddAtPosition(lblQuantity, iCol, 0);
                iCol++;
            }

            String billedUsageLabel = NullDefault.StringDefault;

            // The billed-usage header shows the unit of measure on a second line and is 90 pixels
            // wide when a quantity column sits to its left. Otherwise it takes the quantity
            // column's 140-pixel width as the first column.
            if (lineItemRate.DepositCharge.DepositChargeKey == (long)enumDepositChargeDepositChargeKey.PerUsageUnit)
            {
                billedUsageLabel = "<B>Billed Usage<br>(" + lineItemRate.CalculationDetail.UnitOfMeasure + ")</B>";
                Label lblBilled = CreateLabel("lblBilled" + count, billedUsageLabel, "", 90);
                gaRateDetailTable.PositionedControls.AddAtPosition(lblBilled, iCol, 0);
            }
            else
            {
                billedUsageLabel = "<B>Billed Usage</B>";
                Label lblBilled = CreateLabel("lblBilled" + count, billedUsageLabel, "", 140);
                gaRateDetailTable.PositionedControls.AddAtPosition(lblBilled, iCol, 0);
            }


            // The cursor is raised once after either branch because each branch places exactly one
            // billed-usage header.
            iCol++;



            Label lblRate = CreateLabel("lblRate" + count, "<B>Rate</B>", "", 90);
            gaRateDetailTable.PositionedControls.AddAtPosition(lblRate, iCol, 0);
            iCol++;

            Label lblCalculated = CreateLabel("lblCalculated" + count, "<B>Calculated <br>Charge</B>", "", 90);
            gaRateDetailTable.PositionedControls.AddAtPosition(lblCalculated, iCol, 0);
            iCol++;

            // The step count comes from the calculation detail and sets how many step rows the
            // loop below renders.
            Int32 numberOfSteps = lineItemRate.CalculationDetail.NumberOfSteps;


            // Step values need RateTableDetail, so when it is missing no step rows or totals are
            // drawn and only the error is returned.
            if ((lineItemRate.CalculationDetail.RateTableDetail != null))
            {

                decimal totalCharges = NullDefault.IntDefault;
                int stepNumber = NullDefault.IntDefault;
                String chargeDetails = NullDefault.StringDefault;
                // This is worked out once for the whole table. Together with
                // IsProrateStepsRateChange, it decides whether every step's quantity box shows the
                // prorated step value instead of the plain step.
                var isTiersProrated = IsTiersProrated(lineItemRate);
                var iStepCounter = 0;
                // iStepCounter is 0-based and drives the control ids. stepNumber is 1-based and is
                // used both as the helpers' step argument and as the grid row.
                while (iStepCounter < numberOfSteps)
                {
                    stepNumber = iStepCounter + 1;
                    String stepCount = Converter.CastToString(stepNumber);

                    iCol = NullDefault.IntDefault;

                    // The prorated and non-prorated step values, the usage, the rate and the
                    // charge are all fetched for the same 1-based step. The quantity box then
                    // starts with the non-prorated value.
                    var prorateStep = GetProratedStep(stepNumber, lineItemRate.CalculationDetail);
                    var nonProratedStep = GetNonProratedStep(stepNumber, lineItemRate.CalculationDetail.RateTableDetail);
                    var tooltipValue = nonProratedStep;
                    var stepUsage = GetStepUsage(stepNumber, lineItemRate.CalculationDetail);
                    decimal stepRate = GetStepRate(stepNumber, lineItemRate.CalculationDetail.RateTableDetail);
                    var stepRateText = stepRate.ToString();
                    var stepCharge = GetStepCharge(stepNumber, lineItemRate.CalculationDetail);

                    // This message is kept in chargeToolTip before any proration text is added, so the
                    // charge cell always explains usage x rate = charge, rounded to 8 places. Only
                    // the quantity cell gets the proration text.
                    var toolTipMessage = "Calculated Charge = " + Converter.CastToString(stepUsage) + " x " + stepRateText + " = " + Converter.CastToString(Math.Round(stepCharge, 8));
                    string chargeToolTip = toolTipMessage;


                    // When steps are prorated, the quantity box shows the prorated value and its
                    // tooltip builds up a formula. For example, a step of 100 with tiers prorated
                    // over 25 of 30 cycle days gives "Prorated Step Value = Step( 100 ) * Service
                    // Days( 25 / 30 )". A rate change over 10 of 25 usage days appends " * Rate
                    // Change Days( 10 / 25 )". For percentage-based rates the first factor becomes
                    // base usage times the step divided by 100.
                    if (isTiersProrated || lineItemRate.CalculationDetail.IsProrateStepsRateChange)
                    {

                        // if the tiers are being prorated for any reasons the tooltip should not be "Calculated Charge" but the prorated value.
                        tooltipValue = prorateStep;
                        toolTipMessage = "Prorated Step Value = Step( " + nonProratedStep + " )";

                        if (lineItemRate.CalculationDetail.RateTableDetail.RateType == RateTableRateType.PercentageBased)
                        {
                            toolTipMessage = "Prorated Step Value = Base Usage(" + lineItemRate.CalculationDetail.BaseBillableUsage + ") * Percentage Step(" + nonProratedStep + " / 100)";
                        }

                        if (isTiersProrated && (lineItemRate.CalculationDetail.StandardCycleDays > NullDefault.DecimalDefault))
                        {
                            var daysBetweenReads = lineItemRate.CalculationDetail.DaysBetweenReads;
                            toolTipMessage += $" * Service Days( {daysBetweenReads} / {lineItemRate.CalculationDetail.StandardCycleDays} )";
                        }

                        if (lineItemRate.CalculationDetail.IsProrateStepsRateChange)
                            toolTipMessage += $" * Rate Change Days( {lineItemRate.CalculationDetail.NumberUsageDays} / {lineItemRate.CalculationDetail.NumberTotalUsageDays} )";


                    }

                    // The quantity box carries the "Step n" caption at 140 pixels and shows 4
                    // decimal places. It is only placed in the grid in the per-usage-unit branch
                    // below.
                    EditBox ebQuantity = CreateEditBox("ebquantity" + count + iStepCounter.ToString(), false, 50, "Step " + stepCount, 140, tooltipValue, toolTipMessage, EditBox.TextFormats.NumberInput2, 4);



                    // For per-usage-unit charges the quantity box takes the first column and the
                    // billed usage follows without a caption. Otherwise the billed-usage box
                    // itself carries the "Step n" caption and 140-pixel width so that each row is
                    // still labelled.
                    if (lineItemRate.DepositCharge.DepositChargeKey == (long)enumDepositChargeDepositChargeKey.PerUsageUnit)
                    {
                        gaRateDetailTable.PositionedControls.AddAtPosition(ebQuantity, iCol, stepNumber);
                        iCol++;


                        EditBox ebBilledUsage = CreateEditBox("ebBilledUsag" + count + iStepCounter.ToString(), false, 0, "", 90, stepUsage, "", EditBox.TextFormats.NumberInput2, 4);
                        gaRateDetailTable.PositionedControls.AddAtPosition(ebBilledUsage, iCol, stepNumber);
                        iCol++;
                    }
                    else
                    {
                        EditBox ebBilledUsage = CreateEditBox("ebBilledUsag" + count + iStepCounter.ToString(), false, 50, "Step " + stepCount, 140, stepUsage, "", EditBox.TextFormats.NumberInput2, 4);
                        gaRateDetailTable.PositionedControls.AddAtPosition(ebBilledUsage, iCol, stepNumber);
                        iCol++;
                    }


                    // The rate cell shows 8 decimal places while usage and charge show 4, which
                    // keeps small unit rates readable.
                    EditBox ebRate = CreateEditBox("ebRate" + count + iStepCounter.ToString(), false, 0, "", 90, stepRateText, "", EditBox.TextFormats.NumberInput2, 8);
                    gaRateDetailTable.PositionedControls.AddAtPosition(ebRate, iCol, stepNumber);
                    iCol++;

                    EditBox ebCalculatedCharge = CreateEditBox("ebCalculatedCharge" + count + iStepCounter.ToString(), false, 0, "", 90, stepCharge, chargeToolTip, EditBox.TextFormats.NumberInput2, 4);
                    gaRateDetailTable.PositionedControls.AddAtPosition(ebCalculatedCharge, iCol, stepNumber);

                    chargeDetails += (iStepCounter == 0) ? " + " : string.Empty;
                    chargeDetails += Converter.CastToString(stepCharge);
                    // The running total adds up the unrounded step charges. It is shown with 2
                    // decimal places only after all steps have been added.
                    totalCharges += stepCharge;

                    iStepCounter++;
                    // stepNumber is set again from iStepCounter at the top of each pass, so this raise
                    // only matters for the total row placed after the loop.
                    stepNumber++;

                }



                Label lblTotCharge = CreateLabel("lblTotCharge" + count, "<b>Total Charges</b>", "", 90);
                // After the loop, stepNumber has been raised twice in the last pass, so it is
                // NumberOfSteps + 2 and the total row leaves one empty row below the last step.
                // With 3 steps the steps sit on rows 1 to 3 and the total on row 5. iCol is the
                // charge column, so the label goes one column to its left.
                gaRateDetailTable.PositionedControls.AddAtPosition(lblTotCharge, iCol - 1, stepNumber);

                // The total uses the HENumericDisplay format with 2 decimal places and sits in the
                // charge column, in the same row as the "Total Charges" label.
                EditBox ebTotalCharge = CreateEditBox("ebTotalCharge" + count, false, 0, "", 90, Converter.CastToString(totalCharges),
                                                        "", EditBox.TextFormats.HENumericDisplay, 2);
                ebTotalCharge.Height = Unit.Pixel(5);
                gaRateDetailTable.PositionedControls.AddAtPosition(ebTotalCharge, iCol, stepNumber);

            }
            else
            {
                // The error is added to the running result rather than replacing it. This lets the
                // caller's IsSuccess check see the failure together with any earlier outcome.
                result = result + new Result(this, ResultCodesApplet.NULLComponent,
                                      ResultSeverity.Error,
                                     "NULL RateTableDetail component in Complist in RenderRateTableDetailSecondGroupArea().");
            }
            return result;

        }


        /// <summary>
        /// Tiers count as prorated only when IsShowDayBetweenReads holds, the calculation has a
        /// positive ProratedAmount, and the rate table detail has IsProrateSteps set. In every
        /// other case NullDefault.BoolDefault is returned.
        /// </summary>
        private bool IsTiersProrated(ILineItemRate lineItemRate)
        {
            bool isProratedTiers = NullDefault.BoolDefault;

            if (IsShowDayBetweenReads(lineItemRate))
            {
                isProratedTiers = (lineItemRate.CalculationDetail.ProratedAmount > 0) && lineItemRate.CalculationDetail.RateTableDetail.IsProrateSteps;
            }
            return isProratedTiers;
        }



        /// <summary>
        /// This is true when at least one of the line item's rates prorates its steps because of a
        /// rate change. A line item with no rates gives false, since Any is false on an empty
        /// sequence.
        /// </summary>
        private bool CheckProrateStepsRateChange(ILineItem lineItem)
        {
            return lineItem.LineItemRates.Cast<ILineItemRate>().Any(x => x.CalculationDetail.IsProrateStepsRateChange);
        }

        /// <summary>
        /// The grid group area is created only for multi-rate line items. The detail group area is
        /// created only while the combined result is still successful. Inside it, the rate type
        /// picks either the stepped rendering or the short proration summary.
        /// </summary>
        private Result RenderRateTableDetailSection(DynamicGUI dynamicGUI, ILineItemRate lineItemRate, int lineItemRatesCount,
                                      String count, String billableUsage)
        {
            Result result = Result.Success;
            String nodeSource = NullDefault.StringDefault;
            // A title is looked up whenever either the node source or the node name is set. When
            // only the name is set, the lookup still runs with the empty source.
            if ((lineItemRate.CalculationDetail.RateTableDetail.NodeSource != NullDefault.StringDefault)
                || (lineItemRate.CalculationDetail.RateTableDetail.NodeName != NullDefault.StringDefault))
            {
                /* This returns the Hierarchy name from codelookup */
                result = result + GetNodeSource(lineItemRate.CalculationDetail.RateTableDetail.RateTableSetup.RateCode.CodeType,
                                                        lineItemRate.CalculationDetail.RateTableDetail.NodeSource,
                                                out nodeSource);
                // The node name is appended only after a successful, non-empty lookup. For
                // example, a hierarchy name "Region" and node name "North" give the title "Region
                // North".
                if ((result.IsSuccess) && (nodeSource != NullDefault.StringDefault))
                {
                    nodeSource = nodeSource + " " + lineItemRate.CalculationDetail.RateTableDetail.NodeName;
                }
            }

            /* The LayoutUDL defines a static gaRateTable, so we can make assumptions
             * about it being in the template. */

            //
            // Create a GroupArea for the RateTable Detail information
            //
            if (lineItemRatesCount > 1)
            {
                // With several rates, each rate gets its own titled grid group area, and its grid
                // section renders there before the detail area is added.
                result = result + CreateDynamicGroupArea(dynamicGUI, "gaRateTableDetailGrid" + count, "32x32_RateTableDetail.gif", nodeSource);

                //
                // Let's set the current GroupArea where we want to start dyncreating templates,
                //
                dynamicGUI.SetParent("gaRateTableDetailGrid" + count);

                result = result + RenderRateTableGridSection(dynamicGUI, lineItemRate, count);
            }
            // Any failure from the node lookup or the grid rendering stops the detail group area
            // from being built.
            if (result.IsSuccess)
            {

                string grpName = NullDefault.StringDefault;
                /* The LayoutUDL defines a static gaRateTable, so we can make assumptions
                 * about it being in the template. */
                dynamicGUI.SetParent(m_SWAP_RATETABLEGroupArea);

                // The count suffix keeps each rate's detail group area name unique, and the same
                // name is used to set the parent again later.
                grpName = "gaRateTableDetail" + count;
                GroupArea gaRateTableDetail = CreateDynamicGroupArea(grpName, "", "", 100);
                result = result + dynamicGUI.AddGroupArea(gaRateTableDetail);

                if (result.IsSuccess)
                {
                    if (gaRateTableDetail != null)
                    {
                        //
                        // Let's set the current GroupArea where we want to start dyncreating templates,
                        //
                        dynamicGUI.SetParent(grpName);

                        // A single rate has no grid group area to carry the icon and node title,
                        // so the detail group area takes them instead.
                        if (lineItemRatesCount == 1)
                        {
                            gaRateTableDetail.IconUrl = "Billing/LineItem Infoviewer/32x32_RateTableDetail.gif";
                            gaRateTableDetail.Title = nodeSource;
                        }

                        // Every rate type other than Constant and PercentageOfBaseMeterCharges is
                        // treated as stepped. The step table runs only when RenderRateTableDetails
                        // succeeds, and the parent is set back first so the steps land in the same
                        // detail area.
                        if (lineItemRate.CalculationDetail.RateTableDetail.RateType != RateTableRateType.Constant &&
                            (lineItemRate.CalculationDetail.RateTableDetail.RateType != RateTableRateType.PercentageOfBaseMeterCharges))
                        {
                            result = result + RenderRateTableDetails(dynamicGUI, gaRateTableDetail, lineItemRate, billableUsage, count,
                            lineItemRatesCount);

                            if (result.IsSuccess)
                            {
                                //
                                // Let's set the current GroupArea where we want to start dyncreating templates,
                                //
                                dynamicGUI.SetParent(grpName);

                                result = result + RenderRateTableDetailSteps(dynamicGUI, gaRateTableDetail, lineItemRate, count);
                            }

                        }
                        else
                        {
                            // Template names are suffixed with LineItemRateKey so that several
                            // rates in one viewer don't share template ids.
                            string serviceDays = "Service Days " + Converter.CastToString(lineItemRate.LineItemRateKey);
                            string rateDays = "Usage Days " + Converter.CastToString(lineItemRate.LineItemRateKey);
                            string prorated = "Prorated" + Converter.CastToString(lineItemRate.LineItemRateKey);
                            string serviceDaysDisplay = NullDefault.StringDefault;
                            string usageDaysDisplay = NullDefault.StringDefault;
                            string proratedDisplay = NullDefault.StringDefault;
                            String effective = "Effective" + Converter.CastToString(lineItemRate.LineItemRateKey);
                            String effectiveDesc = NullDefault.StringDefault;
                            // The effective line appears only when a start date is set. It reads
                            // "Effective <start>", with " - <end>" added only when an end date is
                            // also set.
                            if (lineItemRate.CalculationDetail.EffectiveDate != NullDefault.DateTimeDefault)
                            {
                                String effectiveTo = NullDefault.StringDefault;
                                if (lineItemRate.CalculationDetail.EffectiveToDate != NullDefault.DateTimeDefault)
                                {
                                    effectiveTo = " - " + lineItemRate.CalculationDetail.EffectiveToDate.ToShortDateString();
                                }
                                effectiveDesc = "Effective " + lineItemRate.CalculationDetail.EffectiveDate.ToShortDateString() + effectiveTo;
                            }

                            if (lineItemRate.CalculationDetail.RateTableDetail.IsProrateBase)
                            {
                                proratedDisplay = "Proratable";
                            }
                            else
                            {
                                proratedDisplay = "Cannot Be Prorated";
                            }


                            // After each template, the parent is set back to the detail group area
                            // so the next line is placed there as well.
                            if (effectiveDesc != NullDefault.StringDefault)
                            {
                                result = result + CreateDynamicTemplate(dynamicGUI, 500, effective, effectiveDesc);
                                dynamicGUI.SetParent(grpName);
                            }

                            if (lineItemRate.CalculationDetail.RateTableDetail.IsProrateBase)
                            {
                                string serviceDaysToolTip = LoadLocalString("ServiceDaysToolTip");
                                serviceDaysDisplay = "Service Days ";
                                // The denominator depends on the service-based option. Actual
                                // billing divides by the rate's fixed-charge period days, and all
                                // other options divide by the standard cycle days. For example, 20
                                // service days in a 30-day cycle shows "Service Days 20 / 30".
                                if (lineItemRate.LineItem.LineItemSetup.ServiceBasedTypeIndicator == LineItemSetupSrvBasedOption.ActualBilling)
                                {
                                    serviceDaysDisplay += Converter.CastToString(lineItemRate.CalculationDetail.NumberServiceDays) + " / " + Converter.CastToString(lineItemRate.FixedChgPeriodDays);
                                }
                                else
                                {
                                    serviceDaysDisplay += Converter.CastToString(lineItemRate.CalculationDetail.NumberServiceDays) + " / " + Converter.CastToString(lineItemRate.CalculationDetail.StandardCycleDays);
                                }
                                result = result + CreateDynamicTemplateWithToolTip(dynamicGUI, 500, serviceDays, serviceDaysDisplay, serviceDaysToolTip);
                                dynamicGUI.SetParent(grpName);
                            }

                            // Rate days are shown only when usage days are set and fewer than
                            // service days. For example, 10 usage days of 20 service days shows
                            // "Rate Days 10 / 20".
                            if ((lineItemRate.CalculationDetail.NumberUsageDays != NullDefault.IntDefault)
                                && (lineItemRate.CalculationDetail.NumberUsageDays < lineItemRate.CalculationDetail.NumberServiceDays))
                            {
                                usageDaysDisplay = "Rate Days " + Converter.CastToString(lineItemRate.CalculationDetail.NumberUsageDays) + " / " + lineItemRate.CalculationDetail.NumberServiceDays.ToString();
                                result = result + CreateDynamicTemplateWithToolTip(dynamicGUI, 500, rateDays, usageDaysDisplay, LoadLocalString("RateDaysProrationToolTip"));
                                dynamicGUI.SetParent(grpName);
                            }

                            // The proration line is always added last in this branch, saying
                            // either "Proratable" or "Cannot Be Prorated" according to
                            // IsProrateBase.
                            result = result + CreateDynamicTemplate(dynamicGUI, 500, prorated, proratedDisplay);
                        }
                    }
                }
            }

            return result;

        }

    }
}
