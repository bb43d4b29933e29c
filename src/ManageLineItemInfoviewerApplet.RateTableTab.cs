/*
 * Renders the rate table tab of a line item info viewer from the "LineItem" component in CompList.
 * It walks each line item rate in order, draws a shared information section once and a detail
 * section per rate, and builds a tooltip expression showing how the rate amounts combine into the
 * charge amount. That expression is replaced by a budgeted variance breakdown or a meter-size
 * average expression when those modes apply. Each distinct calculation table and the budget
 * billing section are drawn after that. A step-level layout shows usage, billed usage, rate and
 * calculated charge per step, with totals beneath. Problems are reported by adding error Results,
 * and most stages run only while the accumulated Result is still successful.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.RateTable;
using Welririx.Resources.RateTable;
using Welririx.UI.Web.Controls;
using Label = Welririx.UI.Web.Controls.Label;

namespace Welririx.Billing
{
  public partial class ManageLineItemInfoviewerApplet : Welririx.UI.Web.InfoViewerApplet
  {
    #region Private Methods

    /// <summary>
    /// Lays out a per-step breakdown in its own group area at column 1, row 0 of p_outerGroupArea.
    /// p_count is appended to every control ID so each rendered rate gets distinct IDs. Row 0 holds
    /// headers, one row per step follows, then a totals row. With DepositChargeKey 1 there are four
    /// columns (step usage, billed usage, rate, calculated charge). Otherwise the step-usage column
    /// is dropped and billed usage takes its place.
    /// </summary>
    private Result RenderRateTableDetailStepsForPercentage(DynamicGUI p_dynamicGUI, GroupArea p_outerGroupArea, ILineItemRate p_lineItemRate, string p_count)
    {
      Result l_result = Result.Success;

      GroupArea l_groupArea = CreateDynamicGroupArea("gaRateTableDetailSteps" + p_count, "", "", 50);
      l_groupArea.Style.Add("left", "270px");
      l_groupArea.Style.Add("top", "5px");
      l_groupArea.CssClass = "LineItemInfoViewerGroupArea";
      p_outerGroupArea.PositionedControls.AddAtPosition(l_groupArea, 1, 0);
      // Makes the new area the current parent of p_dynamicGUI, so later additions through it land
      // in this area.
      p_dynamicGUI.SetParent("gaRateTableDetailSteps" + p_count);

      // Column counter for the header row. It is reset to this same default at the start of each
      // step row, and the totals placement after the loop relies on that reset.
      int l_column = NullDefault.IntDefault;

      string l_stepUsageIndent = "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";

      // The step-usage header appears only in the four-column layout, with the unit of measure on
      // a second line.
      if (p_lineItemRate.DepositCharge.DepositChargeKey == 1)
      {
        Label l_QuantityLabel = CreateLabel("lblQuantity" + p_count, l_stepUsageIndent + "<B>Step Usage" + "<br>" + l_stepUsageIndent + "&nbsp;" +
                                                                     "(" + p_lineItemRate.CalculationDetail.UnitOfMeasure + ")" + "</B>", "", 140);
        l_groupArea.PositionedControls.AddAtPosition(l_QuantityLabel, l_column, 0);
        l_column++;
      }

      string l_billedUsageIndent = "&nbsp;&nbsp;&nbsp;&nbsp;";

      // The billed-usage header is 90 wide when the step-usage column precedes it. It is widened
      // with extra indent to 140 when it stands first, matching the widths of the step boxes
      // below.
      string l_billedUsageHeader = NullDefault.StringDefault;
      if (p_lineItemRate.DepositCharge.DepositChargeKey == 1)
      {
        l_billedUsageHeader = l_billedUsageIndent + "<B>&nbsp;&nbsp;" + "Billed Usage" + "<br>"
                      + l_billedUsageIndent + "&nbsp;" + "(" + p_lineItemRate.CalculationDetail.UnitOfMeasure + ")" + "</B>";
        Label l_lblBilledUsage = CreateLabel("lblBilled" + p_count, l_billedUsageHeader, "", 90);
        l_groupArea.PositionedControls.AddAtPosition(l_lblBilledUsage, l_column, 0);
      }
      else
      {
        l_billedUsageHeader = l_billedUsageIndent + l_billedUsageIndent + l_billedUsageIndent + l_billedUsageIndent
                      + l_billedUsageIndent + "<B>&nbsp;&nbsp;" + "Billed Usage" + "</B>";
        Label l_lblBilledUsage = CreateLabel("lblBilled" + p_count, l_billedUsageHeader, "", 140);
        l_groupArea.PositionedControls.AddAtPosition(l_lblBilledUsage, l_column, 0);
      }

      l_column++;

      string l_rateIndent = "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
      Label l_lblRate = CreateLabel("lblRate" + p_count, l_rateIndent + "<B>" + "Rate" + "</B>", "", 90);
      l_groupArea.PositionedControls.AddAtPosition(l_lblRate, l_column, 0);
      l_column++;

      string l_calculatedIndent = "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" ;
      Label l_lblCalculatedCharge = CreateLabel("lblCalculated" + p_count, l_calculatedIndent + "<B>&nbsp;" + "Calculated" + " <br>" + l_calculatedIndent + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" + "Charge" + "</B>", "", 90);
      l_groupArea.PositionedControls.AddAtPosition(l_lblCalculatedCharge, l_column, 0);
      l_column++;

      // NumberOfSteps sets how many step rows are drawn, starting at row 1.
      int l_numberOfSteps = p_lineItemRate.CalculationDetail.NumberOfSteps;

      if (p_lineItemRate.CalculationDetail.RateTableDetail != null)
      {
        // l_fullAmountTotal sums each step's calculated charge for the Billable Charge box.
        // l_proratedAmount sums the billed units shown as Total Billed Unit.
        double l_fullAmountTotal = NullDefault.IntDefault;
        int l_stepNumber = NullDefault.IntDefault;
        string l_breakDown = NullDefault.StringDefault;
        double l_proratedAmount = NullDefault.DoubleDefault;

        // l_stepNumber is set from l_index at the top of every pass, so the iterator's extra
        // increment only shows after the loop. It leaves l_stepNumber one past the last step (n+1
        // for n steps), so the totals row at l_stepNumber + 1 lands two rows below the last step
        // row.
        for (int l_index = 0; l_index < l_numberOfSteps; l_index++, l_stepNumber++)
        {
          l_stepNumber = l_index + 1;
          string l_stepNumberStr = Converter.CastToString(l_stepNumber);
          l_column = NullDefault.IntDefault;

          EditBox l_quantityEditBox;
          string l_quantityTooltip = NullDefault.StringDefault;
          decimal l_stepUsage = NullDefault.DecimalDefault;
          decimal l_proratedUsage = NullDefault.DecimalDefault;
          // Raw usage for this step. It fills the quantity box and the charge tooltip even when
          // the billed usage is scaled.
          double l_temporaryStepUsage = this.GetStepUsage(l_stepNumber, p_lineItemRate.CalculationDetail);

          // Proration applies only when the detail carries a prorated amount above the default. In
          // that case the billed-units total accumulates GetProratedStep values instead of raw
          // usage.
          if (p_lineItemRate.CalculationDetail.ProratedAmount > NullDefault.DecimalDefault)
          {
            l_proratedUsage = GetProratedStep(l_stepNumber, p_lineItemRate.CalculationDetail);
            if (p_lineItemRate.CalculationDetail.StandardCycleDays > NullDefault.DecimalDefault)
            {
              int l_remainingUsageDays = NullDefault.IntDefault;

              // Days used for scaling are the usage days when they fall short of the service days,
              // otherwise the days between reads. Example: usage 100, 15 usage days against 30
              // service days and 30 standard cycle days gives (100 * 15) / 30 = 50 billed units,
              // with tooltip "( 100 *  15 ) / 30".
              if (p_lineItemRate.CalculationDetail.NumberUsageDays
                  < p_lineItemRate.CalculationDetail.NumberServiceDays)
              {
                l_remainingUsageDays = p_lineItemRate.CalculationDetail.NumberUsageDays;
              }
              else
              {
                l_remainingUsageDays = p_lineItemRate.CalculationDetail.DaysBetweenReads;
              }

              l_stepUsage =
                  Converter.ConvertToDecimal((l_temporaryStepUsage * l_remainingUsageDays)
                  / p_lineItemRate.CalculationDetail.StandardCycleDays);
              l_quantityTooltip = "( " + l_temporaryStepUsage + " *  " + l_remainingUsageDays + " ) / " + p_lineItemRate.CalculationDetail.StandardCycleDays;
            }
            else
            {
              // Without standard cycle days the raw usage is billed unscaled.
              l_stepUsage = Converter.ConvertToDecimal(l_temporaryStepUsage);
              l_quantityTooltip = Converter.CastToString(l_temporaryStepUsage);
            }

            l_proratedAmount = l_proratedAmount + Converter.CastToDouble(l_proratedUsage);
          }
          else
          {
            l_stepUsage = Converter.ConvertToDecimal(l_temporaryStepUsage);
            l_quantityTooltip = Converter.CastToString(l_temporaryStepUsage);
            l_proratedAmount = l_proratedAmount + l_temporaryStepUsage;
          }

          if (p_lineItemRate.CalculationDetail.RateTableDetail.RateType == RateTableRateType.RATE_TABLE || p_lineItemRate.CalculationDetail.RateTableDetail.RateType == RateTableRateType.PERCENTAGE)
          {
            l_quantityEditBox = CreateEditBox("ebquantity" + p_count + l_index, false, 50, "Step " + l_stepNumberStr, 140,
              l_temporaryStepUsage, l_quantityTooltip, EditBox.TextFormats.Number, 4);
          }
          else
          {
            l_quantityEditBox = CreateEditBox("ebquantity" + p_count + l_index, false, 50, "Step " + l_stepNumberStr, 140,
              l_temporaryStepUsage, l_quantityTooltip, EditBox.TextFormats.Number, 4);
          }

          // Only the four-column layout places the quantity box built above. In the three-column
          // layout that box is not added, and the billed box takes the "Step n" label, so neither
          // the raw usage nor its tooltip is shown.
          if (p_lineItemRate.DepositCharge.DepositChargeKey == 1)
          {
            l_groupArea.PositionedControls.AddAtPosition(l_quantityEditBox, l_column, l_stepNumber);
            l_column++;
            EditBox l_billedUsage = CreateEditBox("ebBilledUsag" + p_count + l_index, false, 0, "", 90, l_stepUsage, "", EditBox.TextFormats.Number, 4);
            l_groupArea.PositionedControls.AddAtPosition(l_billedUsage, l_column, l_stepNumber);
            l_column++;
          }
          else
          {
            EditBox l_billedUsage = CreateEditBox("ebBilledUsag" + p_count + l_index, false, 50, "Step " + l_stepNumberStr, 140,
              l_stepUsage, "", EditBox.TextFormats.Number, 4);
            l_groupArea.PositionedControls.AddAtPosition(l_billedUsage, l_column, l_stepNumber);
            l_column++;
          }

          // The rate is turned into text once and reused in the rate box (up to 8 decimals) and in
          // the charge tooltip.
          var l_stepRate = this.GetStepRate(l_stepNumber, p_lineItemRate.CalculationDetail.RateTableDetail);
          string rate = l_stepRate.ToString();
          EditBox l_priceOrRate = CreateEditBox("ebRate" + p_count + l_index, false, 0, "", 90, rate, "", EditBox.TextFormats.Number, 8);
          l_groupArea.PositionedControls.AddAtPosition(l_priceOrRate, l_column, l_stepNumber);
          l_column++;

          // The charge comes from GetStepCharge rather than being computed here. The tooltip pairs
          // the raw step usage with the rate and shows the charge rounded to 8 places.
          decimal l_calculatedCharge = this.GetStepCharge(l_stepNumber, p_lineItemRate.CalculationDetail);
          string l_tooltip = "Calculated Charge( " + Converter.CastToString(l_temporaryStepUsage) + " x " + rate + " = " +
                             Converter.CastToString(Math.Round(l_calculatedCharge, 8)) + " )";

          EditBox l_calculatedEditBox = CreateEditBox("ebCalculatedCharge" + p_count + l_index, false, 0, "", 90, l_calculatedCharge, l_tooltip,
            Welririx.UI.Web.Controls.EditBox.TextFormats.Currency, 4);
          l_groupArea.PositionedControls.AddAtPosition(l_calculatedEditBox, l_column, l_stepNumber);

          if (l_index == NullDefault.IntDefault)
          {
            l_breakDown = l_breakDown + Converter.CastToString(l_calculatedCharge);
          }
          else
          {
            l_breakDown = l_breakDown + " + " + Converter.CastToString(l_calculatedCharge);
          }

          // The charge total is summed as double and shown below as currency with 2 decimals.
          l_fullAmountTotal = l_fullAmountTotal + Converter.CastToDouble(l_calculatedCharge);
        }

        // After at least one step, l_column sits on the calculated-charge column of the last row.
        // That is three past the row start only in the four-column layout, so the Total Billed
        // Unit label and value are drawn there, under the step-usage and billed-usage columns.
        if ((l_column - 3) == NullDefault.IntDefault)
        {
          if (p_lineItemRate.CalculationDetail.RateTableDetail.RateType == RateTableRateType.RATE_TABLE)
          {
            EditBox l_totalBilledUnitLabel = CreateEditBox("ebLblBillableUsageCharge" + p_count, false, 50, "", 140, "Total Billed Unit", "Total Billable Units", EditBox.TextFormats.None, 0);
            l_totalBilledUnitLabel.Height = Unit.Pixel(5);
            l_groupArea.PositionedControls.AddAtPosition(l_totalBilledUnitLabel, l_column - 3, (l_stepNumber + 1));
          }
          else
          {
            EditBox l_totalBilledUnitLabel = CreateEditBox("ebLblBillableUsageCharge" + p_count, false, 50, "", 140, "Total Billed Unit", "Total Billable Units", EditBox.TextFormats.None, 0);
            l_totalBilledUnitLabel.Height = Unit.Pixel(5);
            l_groupArea.PositionedControls.AddAtPosition(l_totalBilledUnitLabel, l_column - 3, (l_stepNumber + 1));
          }

          // Shows the summed billed units with two decimals, one column left of the charge label.
          EditBox l_totalBilledUnit = CreateEditBox("ebBillableUsageCharge" + p_count, false, 0, "", 90, Converter.CastToString(l_proratedAmount), "Total Billable Units", Welririx.UI.Web.Controls.EditBox.TextFormats.Decimal, 2);
          l_totalBilledUnit.Height = Unit.Pixel(5);
          l_groupArea.PositionedControls.AddAtPosition(l_totalBilledUnit, (l_column - 2), (l_stepNumber + 1));
        }

        // The charge label and total go under the rate and calculated-charge columns, using the
        // last column reached.
        EditBox l_totalChargeLabel =
          CreateEditBox("ebLblTotalCharge" + p_count, false, 0, "", 90, "Billable Charge", "Total Billable Charge", EditBox.TextFormats.None, 0);
        l_totalChargeLabel.Height = Unit.Pixel(5);
        l_groupArea.PositionedControls.AddAtPosition(l_totalChargeLabel, (l_column - 1), (l_stepNumber + 1));

        EditBox l_totalCharge = CreateEditBox("ebTotalCharge" + p_count, false, 0, "", 90, Converter.CastToString(l_fullAmountTotal), "Total Billable Charge",
          Welririx.UI.Web.Controls.EditBox.TextFormats.Currency, 2);
        l_totalCharge.Height = Unit.Pixel(5);
        l_groupArea.PositionedControls.AddAtPosition(l_totalCharge, l_column, (l_stepNumber + 1));
      }
      else
      {
        // The header labels are already placed when the detail is missing; only the step rows and
        // totals are skipped.
        l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL RateTableDetail component in Complist in RenderRateTableDetailSecondGroupArea().");
      }

      return l_result;
    }

    /// <summary>
    /// Adds a user control container named after the rate's LineItemRateKey and swaps the grid
    /// .ascx into it. It then fills grid dgRateInformation with one row for the rate. The data step
    /// runs only if adding the container, the swap and the null check all left the Result
    /// successful.
    /// </summary>
    private Result RenderRateTableGridSection(DynamicGUI p_objDynamicGUI, ILineItemRate p_objLineItemRate, string p_strCount)
    {
      Result result = Result.Success;

      //Adding a Usercontrol 
      string l_strID = "uccRateTableDetailInfo" + Converter.CastToString(p_objLineItemRate.LineItemRateKey);
      UserControlContainer l_objUCC = new UserControlContainer();
      l_objUCC.ID = l_strID;
      l_objUCC.ResizesToContent = true;
      l_objUCC.FollowsRightEdge = false;
      l_objUCC.FollowsBottomEdge = false;
      l_objUCC.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);
      result += p_objDynamicGUI.AddUserContrlContainer(l_objUCC);

      result += SwapView(GetDecoratedName(l_strID),
      PagePath + "/LineItemInfoviewerRateTableTabGridSwap.ascx");

      // Adding this error makes the IsSuccess test below fail, which keeps RateTableDetail from
      // being dereferenced when it is missing.
      if (p_objLineItemRate.CalculationDetail.RateTableDetail == null)
      {
        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL RateTableDetail component in Complist in RenderRateTableGridSection().");
      }

      if (result.IsSuccess)
      {
        string l_strEffectiveDate = NullDefault.StringDefault;
        // A default effective date is shown as an empty cell.
        if (p_objLineItemRate.CalculationDetail.RateTableDetail.EffectiveDate !=
            NullDefault.DateTimeDefault)
        {
          l_strEffectiveDate =
            p_objLineItemRate.CalculationDetail.RateTableDetail.EffectiveDate.ToShortDateString();
        }

        string l_strRateCode =
          p_objLineItemRate.CalculationDetail.RateTableDetail.RateTableSetup.RateCode.RateCode;
        decimal l_decFullAmount =
          p_objLineItemRate.CalculationDetail.FullAmount;
        decimal l_decProratedAmount = NullDefault.DecimalDefault;

        if (p_objLineItemRate.CalculationDetail.ProratedAmount != NullDefault.DecimalDefault)
        {
          l_decProratedAmount =
            p_objLineItemRate.CalculationDetail.ProratedAmount;
        }

        int l_iRateTableSetupKey =
          p_objLineItemRate.CalculationDetail.RateTableDetail.RateTableSetup.RateTableSetupKey;
        int l_numberUsageDays = p_objLineItemRate.CalculationDetail.NumberUsageDays;
        int l_standardCycleDays = p_objLineItemRate.CalculationDetail.StandardCycleDays;

        System.Data.DataTable l_objRateTable = CreateDataTable();
        try
        {
          // DataTable.Rows.Add maps array items to columns by position, so this order must match
          // the columns CreateDataTable defines. If the add throws, the error is recorded but the
          // grid still receives the table.
          l_objRateTable.Rows.Add(new object[] { l_strRateCode, l_strEffectiveDate, l_decFullAmount, l_decProratedAmount, l_iRateTableSetupKey });
          l_objRateTable.AcceptChanges();
        }

        catch (Exception l_ex)
        {
          result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, l_ex.Message);
        }

        // The grid loaded by the swap is found by its fixed ID. It is renamed with p_strCount
        // after filling, so a later call finds its own newly swapped grid instead of this one.
        Welririx.UI.Web.Controls.Grid l_objGrid = FindControl("dgRateInformation") as Grid;
        if (l_objGrid != null)
        {
          // The column at Controls[3] gets a formula tooltip. Example: full amount 60, 15 usage
          // days and 30 cycle days give "( 60 x 15 ) / 30".
          GridColumn l_objGridColumn = (GridColumn)l_objGrid.Controls[3];

          if (l_decFullAmount > NullDefault.DecimalDefault)
          {
            l_objGridColumn.ToolTip = "( " + Converter.CastToString(l_decFullAmount) + " x " + Converter.CastToString(l_numberUsageDays) + " ) / " + Converter.CastToString(l_standardCycleDays);
          }

          // Users without accid_ViewRateTableDetail get column 0 with its Zoom and ZoomRule
          // cleared.
          if (!CurrentUser.HasAccess(accid_ViewRateTableDetail))
          {
            GridColumn l_objRateColumn = (GridColumn)l_objGrid.Controls[0];
            if (l_objRateColumn != null)
            {
              l_objRateColumn.Zoom = "";
              l_objRateColumn.ZoomRule = "";
            }
          }

          result += l_objGrid.AddData(l_objRateTable);

          if (result.IsSuccess)
          {
            l_objGrid.ID = "dgRateInformation" + p_strCount;
          }
        }

        else
        {
          result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
            "Null Gird in RenderRateTableGridSection().");
        }
      }

      return result;
    }

    /// <summary>
    /// Creates the "gaRateTableInformation" group area and fills it according to the rate count.
    /// More than one rate gets a 500-wide "FullAmount" template; exactly one gets the rate grid. A
    /// count of zero or less leaves the area empty.
    /// </summary>
    private Result RenderRateTableInformationSection(DynamicGUI p_objDynamicGUI, ILineItemRate p_objLineItemRate, int p_iLineItemRatesCount,
      string p_strCount)
    {
      Result l_objResult = Result.Success;

      // Adding Rate Table Detail Information
      l_objResult += CreateDynamicGroupArea(p_objDynamicGUI, "gaRateTableInformation",
        "32x32_RateTableInfo.gif", "INFORMATION");
      p_objDynamicGUI.SetParent("gaRateTableInformation");

      // Number of Rate Maintenance > 1
      if (p_iLineItemRatesCount > 1)
      {
        // Create a GroupArea for "FullAmount" grid.
        if (l_objResult.IsSuccess)
        {
          l_objResult += CreateDynamicTemplate(p_objDynamicGUI, 500, "FullAmount", "");
          p_objDynamicGUI.SetParent("gaRateTableInformation");
        }
      }
      else
        if (p_iLineItemRatesCount == 1)
        {
          // Create a GroupArea for "Rate Information (dgRateInformation)" grid.
          l_objResult += RenderRateTableGridSection(p_objDynamicGUI, p_objLineItemRate, p_strCount);
        }

      return l_objResult;
    }

    /// <summary>
    /// Returns an error Result when the swap group area or the LineItem component is missing.
    /// l_currentRateMaintenanceNumber counts every rate, including those skipped after a failure,
    /// and the calculation-table numbering continues from it.
    /// </summary>
    private Result RenderRateTableTab()
    {
      Result l_result = Result.Success;
      int l_currentRateMaintenanceNumber = NullDefault.IntDefault;
      string l_strCurrRateMaintenanceNumber = NullDefault.StringDefault;

      GroupArea l_grpArea = FindControl(m_SWAP_RATETABLEGroupArea) as GroupArea;
      if (l_grpArea != null)
      {
        DynamicGUI l_objDynamicGUI = new DynamicGUI(l_grpArea);
        if (l_objDynamicGUI != null)
        {
          System.Text.StringBuilder l_calculationToolTip = new System.Text.StringBuilder();
          int l_iLineItemRatesCount = NullDefault.IntDefault;

          ILineItem l_objLineItem = CompList.GetByID("LineItem") as ILineItem;
          if (l_objLineItem != null)
          {
            // The rate count decides both whether the tooltip expression is built and which
            // information section is drawn.
            l_iLineItemRatesCount = l_objLineItem.LineItemRates.Count;

            int l_numberOfLineItemRates = NullDefault.IntDefault;
            string l_tempCalcToolTip = NullDefault.StringDefault;

            foreach (ILineItemRate l_objLineItemRate in l_objLineItem.LineItemRates)
            {
              if (l_result.IsSuccess)
              {
                l_objDynamicGUI.SetParent(m_SWAP_RATETABLEGroupArea);

                l_strCurrRateMaintenanceNumber = Converter.CastToString(l_currentRateMaintenanceNumber);
                // Total billable usage rounded to 2 places, passed to the detail section as text.
                string l_lineItemAmountStr =
                  Converter.CastToString(Math.Round(l_objLineItemRate.CalculationDetail.TotalBillableUsage, 2));

                if (l_iLineItemRatesCount > 1)
                {
                  // Every rate after the first is joined by an operator from GetParentValueType. A
                  // " + " while fewer than two operands exist is appended as is. A later " + "
                  // closes the open group and reopens one that starts with the first operand's
                  // saved text. " * ", " / " and " % " close the group, append the operator and
                  // insert " ( " before the nearest '(' from the end, so the expression so far
                  // becomes one operand.
                  if (l_currentRateMaintenanceNumber > NullDefault.IntDefault)
                  {
                    if (l_numberOfLineItemRates < 2 && GetParentValueType(l_objLineItemRate) == " + ")
                    {
                      l_calculationToolTip.Append(GetParentValueType(l_objLineItemRate));
                    }
                    else
                      if (l_numberOfLineItemRates >= 2 && GetParentValueType(l_objLineItemRate) == " + ")
                      {
                        l_calculationToolTip.Append(" ) ");
                        l_calculationToolTip.Append(GetParentValueType(l_objLineItemRate) + " ( " + l_tempCalcToolTip +
                                                    " + ");
                      }
                      else
                        if (GetParentValueType(l_objLineItemRate) == " * " || GetParentValueType(l_objLineItemRate) == " / " ||
                            GetParentValueType(l_objLineItemRate) == " % ")
                        {
                          l_calculationToolTip.Append(" ) ");
                          l_calculationToolTip.Append(GetParentValueType(l_objLineItemRate));

                          // The scan runs over a snapshot string, so the index found is the same
                          // position used by Insert on the builder. break stops at the first '('
                          // met from the end.
                          string l_endofCalculationStr = l_calculationToolTip.ToString();
                          int l_index = l_endofCalculationStr.Length - 1;
                          char[] l_charFromEndofCallStr = l_endofCalculationStr.ToCharArray();

                          //To find the first opening bracket that is going to close at the end of the function
                          for (; l_index >= 0; l_index--)
                          {
                            if (l_charFromEndofCallStr[l_index] == '(')
                            {
                              l_calculationToolTip.Insert(l_index, " ( ");
                              break;
                            }
                          }
                        }
                  }

                  // Prorated or calculated charge
                  if (l_objLineItemRate.CalculationDetail.ProratedAmount > NullDefault.IntDefault)
                  {
                    // The operand is the prorated amount when it is above the default, otherwise
                    // the full amount. G29 prints the decimal without trailing zeros, for example
                    // 12.5000 as 12.5.
                    l_calculationToolTip.Append(
                        Converter.CastToString(l_objLineItemRate.CalculationDetail.ProratedAmount));
                    l_numberOfLineItemRates++;
                  }
                  else
                      {
                        l_calculationToolTip.Append(l_objLineItemRate.CalculationDetail.FullAmount.ToString("G29"));
                      l_numberOfLineItemRates++;
                      }

                  // The first operand's text is kept in l_tempCalcToolTip and the expression is
                  // opened with " ( ". Example: rates 10 and 5 joined by " + " give " ( 10", then
                  // " ( 10 + 5", then " ( 10 + 5 ) ".
                  if (l_numberOfLineItemRates == 1)
                  {
                    l_tempCalcToolTip = l_calculationToolTip.ToString();
                    l_calculationToolTip.Insert(0, " ( ");
                  }

                  // The closing bracket is appended once the operand count reaches the rate count.
                  // If a failure stopped processing early, it is never appended.
                  if (l_numberOfLineItemRates == l_objLineItem.LineItemRates.Count)
                  {
                    l_calculationToolTip.Append(" ) ");
                  }
                }

                //The information section is rendered once, for the first Line Item Rate.
                if (l_currentRateMaintenanceNumber == NullDefault.IntDefault)
                {
                  l_result += RenderRateTableInformationSection(l_objDynamicGUI, l_objLineItemRate, l_iLineItemRatesCount, l_strCurrRateMaintenanceNumber);
                }

                if (l_result.IsSuccess)
                {
                  l_objDynamicGUI.SetParent(m_SWAP_RATETABLEGroupArea);

                  // Each rate's detail section receives the rate's index as its ID suffix, plus
                  // the rounded usage text.
                  l_result += RenderRateTableDetailSection(l_objDynamicGUI, l_objLineItemRate, l_iLineItemRatesCount,
                      l_strCurrRateMaintenanceNumber, l_lineItemAmountStr);
                }
              }

              l_currentRateMaintenanceNumber++;
            }

            if (l_objLineItem.IsVariant)
            {
              string l_finalCalculationToolTip, l_finalCalculationToolTipShort;

              // get budgeted variance breakdown
              l_result += this.GetBudgetedAmountCalculation(l_objLineItem, out l_finalCalculationToolTipShort, out l_finalCalculationToolTip);
              // For a variant line item, the long form of the budgeted breakdown replaces the
              // expression built above.
              l_calculationToolTip = new System.Text.StringBuilder(l_finalCalculationToolTip);
            }

            // Both state values are unboxed directly, so both must be set. This step runs after
            // the variant step, so when both apply its tooltip is the one kept.
            if ((bool)this.GetStateValue(m_SVMETERSIZEBASED) &&
                (RateTableConfig.MeterSizeProcessingMode)this.GetStateValue(m_SVMETERSIZEPROCESSINGMODE) ==
                RateTableConfig.MeterSizeProcessingMode.MultiMeterSize)
            {
              System.Text.StringBuilder l_finalCalculationToolTip;

              l_result += this.GetMeterSizeBasedAverageUsageToolTip(l_objLineItem, out l_finalCalculationToolTip);
              l_calculationToolTip = l_finalCalculationToolTip;
            }

            // The counter includes every rate, so the label is updated whenever the line item has
            // more than one rate. That is the case in which the information section holds the
            // FullAmount template. The "C" format uses the current culture.
            if (l_result.IsSuccess && l_currentRateMaintenanceNumber > 1)
            {
              Label l_objlblCalculation = FindControl("lblFullAmount") as Label;
              if (l_objlblCalculation != null)
              {
                l_objlblCalculation.ToolTip = Converter.CastToString(l_calculationToolTip);

                l_objlblCalculation.Text = "&nbsp;Charge Amount: " + l_objLineItem.LineItemAmount.ToString("C");
                l_objlblCalculation.Font.Size = 10;
              }
              else
              {
                l_result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Label not Found  in RenderRateTableTab().");
              }
            }

            // Keyed by CalculationTableKey so a table shared by several rates is drawn once;
            // tables with key 1 are not drawn.
            IDictionary<long, bool> l_renderedTables = new Dictionary<long, bool>();

            foreach (ILineItemRate l_objLineItemRate in l_objLineItem.LineItemRates)
            {
              ICalculationTable l_calculationTable = l_objLineItemRate.CalculationDetail.CalculationTable;
              if (l_calculationTable != null && l_calculationTable.CalculationTableKey != 1 && !l_renderedTables.ContainsKey(l_calculationTable.CalculationTableKey))
              {
                // Each table gets a fresh DynamicGUI at the default parent. The counter is
                // post-incremented, so table numbering continues past the rate numbers. The last
                // DynamicGUI created here is the one used for the budget billing section.
                l_objDynamicGUI = new DynamicGUI(l_grpArea);
                l_objDynamicGUI.SetToDefaultParent();
                RenderTableCalculationDetail(l_grpArea, l_objDynamicGUI, l_calculationTable, l_currentRateMaintenanceNumber++);
                l_renderedTables.Add(l_calculationTable.CalculationTableKey, true);
              }
            }

            if (l_result.IsSuccess)
            {
              l_objDynamicGUI.SetParent(m_SWAP_RATETABLEGroupArea);

              l_result += RenderBudgetBillingRateTab(l_objDynamicGUI, l_objLineItem);
            }
          }
          else
          {
            l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null Line Item Object in complist in RenderRateTableDetailSection()");
          }
        }
      }
      else
      {
        l_result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Null Group Area in RenderRateTableTab().");
      }

      return l_result;
    }
    /// <summary>
    /// Builds an expression over the rates whose RateTableDetail.Branch.RateTableDetailKey equals
    /// 1. The filter dereferences CalculationDetail, RateTableDetail and Branch of every rate, so a
    /// null among them throws. Each match becomes " [ amount … ] ", and ProcessParentRate adds
    /// further text inside the brackets. With more than one match, the whole expression is wrapped
    /// as " { … } / n". Example: matches 20 and 30 joined by " + " give " {  [ 20 …  ]  +  [ 30 …
    /// ]  } / 2".
    /// </summary>
    private Result GetMeterSizeBasedAverageUsageToolTip(ILineItem lineItem, out System.Text.StringBuilder calculationToolTip)
    {
      Result l_result = Result.Success;
      calculationToolTip = new System.Text.StringBuilder();

      List<ILineItemRate> meterRates = lineItem.LineItemRates.
        Cast<ILineItemRate>().
        Where(x => x.CalculationDetail.RateTableDetail.Branch.RateTableDetailKey == 1).ToList();

      int totalMeterRates = meterRates.Count;
      int numberofLineItemRates = NullDefault.IntDefault;
      if (totalMeterRates > 1)
      {
        calculationToolTip.Append(" { ");
      }

      foreach (ILineItemRate meterRate in meterRates)
      {
        // Append proper value type
        if (numberofLineItemRates > NullDefault.IntDefault)
        {
          calculationToolTip.Append(GetParentValueType(meterRate));
        }

        // prorated or calculated charge
        calculationToolTip.Append(" [ ");
        // The prorated amount is used when above the default, otherwise the full amount. Both go
        // through Converter.CastToString, unlike the G29 formatting in the main tooltip.
        if (meterRate.CalculationDetail.ProratedAmount > NullDefault.IntDefault)
        {
          calculationToolTip.Append(Converter.CastToString(meterRate.CalculationDetail.ProratedAmount));
        }
        else
        {
          calculationToolTip.Append(Converter.CastToString(meterRate.CalculationDetail.FullAmount));
          
        }

        // ProcessParentRate receives the builder by ref, and its Result accumulates into this
        // method's return value.
        l_result += this.ProcessParentRate(lineItem, meterRate, ref calculationToolTip);
        calculationToolTip.Append(" ] ");
        numberofLineItemRates++;
      }

      if (totalMeterRates > 1)
      {
        calculationToolTip.Append(" } / " + totalMeterRates);
      }

      return l_result;
    }

    #endregion
  }
}
