/*
 * Builds the Calculation tab of the line-item viewer and some summary rows by adding controls
 * through a DynamicGUI, where each control is placed under whichever parent was last set with
 * SetParent. RenderCalculationTab gets the "LineItem" component from CompList and renders a
 * DETAILS group with formulas, then a RESULTS group with amounts. Both groups branch on the
 * line-item type read from session state. Service-based summary rendering adds bulleted rows under
 * "gaSummaryOtherInformation" for the service's asset type, then a fixed-charge-in-advance row.
 * Other helpers map a rate node source to a display name and bind adjustment and payment tables to
 * grids, and every method gathers outcomes into a Result with +=.
 */
#region Using Directives

using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Action=Welririx.UI.Web.Controls.GroupButton.Action;
using Expression=Welririx.Core.Filter.Expression;
using Operator=Welririx.Core.Filter.Operator;
using Welririx.Resources.RateTable;
using System.Data;
#endregion Using Directives

namespace Welririx.Billing
{
    public partial class ManageLineItemInfoviewerApplet : InfoViewerApplet
    {
        #region Private Routines

        /// <summary>
        /// Adds summary rows for the service's asset type: the consumption percentage for water
        /// consumption, pickups, field titles and can counts for garbage, and field titles and item
        /// quantities for quantity. Any other asset type adds nothing here. The
        /// fixed-charge-in-advance row is added afterwards, but only if every earlier addition
        /// succeeded.
        /// </summary>
        private Result RenderServiceBasedInformation(DynamicGUI dynamicGUI, ILineItem lineItem)
        {
            #region local variables

            Result result = Result.Success;

            #endregion local variables


            // All row templates go under this group area. Each loop below sets the parent back to
            // it because adding labels moves the parent into the template just created.
            dynamicGUI.SetParent("gaSummaryOtherInformation");

            if (lineItem.AccountService.ServiceOptions.AssetType == ServiceDefinitionAssetType.WaterConsumption)
            {
                // This format has two placeholders, and the next two labels are added as this
                // template's children. The single-placeholder templates below get one child label
                // each.
                result += dynamicGUI.AddTextTemplate("ttBillableConsumption", "{0} {1}", 500, true, "BulletImage.gif");

                dynamicGUI.SetParent("ttBillableConsumption");

                result += dynamicGUI.AddLabel("lblBillableConsumptionLabel", "&nbsp;&nbsp;Billable Consumption", NullDefault.StringDefault, true);

                // The consumption percentage is followed by a percent sign, so a value of 75 shows
                // as "75%".
                result += dynamicGUI.AddLabel("lblBillableConsumption", Converter.CastToString(lineItem.AccountService.ServiceOptions.ConsumptionPercentage) + "%", NullDefault.StringDefault, true);
            }
            else
            {
                if (lineItem.AccountService.ServiceOptions.AssetType == ServiceDefinitionAssetType.Garbage)
                {
                    // The field key is appended to every control ID so each garbage field gets its
                    // own controls. Fields with keys 3 and 7, for example, produce
                    // "ttNumberOfPickUps3" and "ttNumberOfPickUps7".
                    foreach (IAccountGarbageField accountGarbage in lineItem.AccountService.AccountGarbageFields)
                    {
                        // At this point the parent is still the last item template from the
                        // previous field, so it is reset here first.
                        dynamicGUI.SetParent("gaSummaryOtherInformation");

                        result += dynamicGUI.AddTextTemplate("ttNumberOfPickUps" + accountGarbage.AccountGarbageFieldKey, "{0} {1}", 500, true, "BulletImage.gif");

                        dynamicGUI.SetParent("ttNumberOfPickUps" + accountGarbage.AccountGarbageFieldKey);

                        result += dynamicGUI.AddLabel("lblNumberOfPickUpsLabel" + accountGarbage.AccountGarbageFieldKey, "Number of Pickups&nbsp;&nbsp;", NullDefault.StringDefault, true);

                        result += dynamicGUI.AddLabel("lblNumberOfPickUps" + accountGarbage.AccountGarbageFieldKey, Converter.CastToString(accountGarbage.NumberOfPickups), NullDefault.StringDefault, true);


                        // The parent is reset again so the title template becomes a sibling of the
                        // pickups row rather than a child of it.
                        dynamicGUI.SetParent("gaSummaryOtherInformation");

                        result += dynamicGUI.AddTextTemplate("ttGarbageFieldTitle" + accountGarbage.AccountGarbageFieldKey, "{0}", 500, true, "BulletImage.gif");

                        dynamicGUI.SetParent("ttGarbageFieldTitle" + accountGarbage.AccountGarbageFieldKey);

                        result += dynamicGUI.AddLabel("lblGarbageFieldTitle" + accountGarbage.AccountGarbageFieldKey, Converter.CastToString(accountGarbage.GarbageField.Title), NullDefault.StringDefault, true);

                        // Item rows are keyed by the item key, not the field key, so item keys
                        // must differ across all fields for the control IDs to stay distinct.
                        foreach (IAccountGarbageItem accountGarbageItem in accountGarbage.AccountGarbageItems)
                        {
                            dynamicGUI.SetParent("gaSummaryOtherInformation");

                            result += dynamicGUI.AddTextTemplate("ttCapacity" + accountGarbageItem.AccountGarbageItemKey, "{0} {1}", 500, true, "BulletImage.gif");

                            dynamicGUI.SetParent("ttCapacity" + accountGarbageItem.AccountGarbageItemKey);

                            // The caption combines capacity and unit of measure. Capacity 95 with
                            // unit "Gal", for example, gives
                            // "&nbsp;&nbsp;95&nbsp;Gal&nbsp;Cans:&nbsp;", and the quantity at the
                            // address follows in its own label.
                            result += dynamicGUI.AddLabel("lblCapacityLabel" + accountGarbageItem.AccountGarbageItemKey, "&nbsp;&nbsp;" + accountGarbageItem.GarbageItem.Capacity + "&nbsp;" + accountGarbageItem.GarbageItem.CapacityUOM + "&nbsp;Cans:&nbsp;", NullDefault.StringDefault, true);

                            result += dynamicGUI.AddLabel("lblCapacity" + accountGarbageItem.AccountGarbageItemKey, Converter.CastToString(accountGarbageItem.QuantityAtAddress), NullDefault.StringDefault, true);
                        }
                    }
                }
                else if (lineItem.AccountService.ServiceOptions.AssetType == ServiceDefinitionAssetType.Quantity)
                {
                    // Works like the garbage branch, but without a pickups row: each field gets a
                    // title row, and each of its items gets a row with the item title and the
                    // quantity at the address.
                    foreach (IAccountQuantityField accountQuantityField in lineItem.AccountService.AccountQuantityFields)
                    {
                        dynamicGUI.SetParent("gaSummaryOtherInformation");

                        result += dynamicGUI.AddTextTemplate("ttQuatityFieldTitle" + accountQuantityField.AccountQuantityFieldKey, "{0}", 500, true, "BulletImage.gif");

                        dynamicGUI.SetParent("ttQuatityFieldTitle" + accountQuantityField.AccountQuantityFieldKey);

                        result += dynamicGUI.AddLabel("lblQuatityFieldTitle" + accountQuantityField.AccountQuantityFieldKey, Converter.CastToString(accountQuantityField.QuantityField.Title), NullDefault.StringDefault, true);

                        foreach (IAccountQuantityItem accountQuantityItem in accountQuantityField.AccountQuantityItems)
                        {
                            dynamicGUI.SetParent("gaSummaryOtherInformation");

                            result += dynamicGUI.AddTextTemplate("ttTitle" + accountQuantityItem.AccountQuantityItemKey, "{0} {1}", 500, true, "BulletImage.gif");

                            dynamicGUI.SetParent("ttTitle" + accountQuantityItem.AccountQuantityItemKey);

                            result += dynamicGUI.AddLabel("lblTitleLabel" + accountQuantityItem.AccountQuantityItemKey,"&nbsp;&nbsp;" + accountQuantityItem.QuantityItem.Title + ":", NullDefault.StringDefault, true);

                            // The "lblCapacity" prefix is also used in the garbage branch, but
                            // only one asset-type branch runs in each call.
                            result += dynamicGUI.AddLabel("lblCapacity" + accountQuantityItem.AccountQuantityItemKey, Converter.CastToString(accountQuantityItem.QuantityAtAddress), NullDefault.StringDefault, true);
                        }
                    }                                       
                }
            }

            if (result.IsSuccess)
            {
                result += RenderSummaryFCIASection(dynamicGUI);
            }

            return result;
        }

        /// <summary>
        /// Reads the line item from CompList under "LineItem" rather than taking it as a parameter,
        /// so it must be registered there before the call. It adds one row for the first rate that
        /// has a fixed-charge from-date. If no rate has one, it adds nothing and returns success.
        /// </summary>
        private Result RenderSummaryFCIASection(DynamicGUI dynamicGUI)
        {
            #region local variables

            Result result = Result.Success;

            ILineItem lineItem = CompList.GetByID("LineItem") as ILineItem;

            string lstrEquation;

            #endregion local variables

            foreach (ILineItemRate lineItemRate in lineItem.LineItemRates)
            {
                // DateTimeDefault marks a rate that has no fixed-charge-in-advance period.
                if (lineItemRate.FixedChgFromDate != NullDefault.DateTimeDefault)
                {
                    // The dates use the current culture's short date format. For example: "Fixed
                    // Charge in Advance Billed From 1/1/2020 to 3/31/2020".
                    lstrEquation = "&nbsp;&nbsp;Fixed Charge in Advance Billed From " + lineItemRate.FixedChgFromDate.ToShortDateString() + " to " + lineItemRate.FixedChgToDate.ToShortDateString();

                    dynamicGUI.SetParent("gaSummaryOtherInformation");

                    result += dynamicGUI.AddTextTemplate("ttFCIATitle" + lineItemRate.LineItemRateKey, "{0}", 500, true, "BulletImage.gif");

                    dynamicGUI.SetParent("ttFCIATitle" + lineItemRate.LineItemRateKey);

                    result += dynamicGUI.AddLabel("lblFCIATitle" + lineItemRate.LineItemRateKey, lstrEquation, NullDefault.StringDefault, true);
                    // This stops at the first dated rate, so at most one row is added even when
                    // several rates carry dates.
                    break;
                }
            }

            return result;
        }
       
       
        /// <summary>
        /// Creates a rate-table-detail collection and loads the common source list for the code
        /// type. It then looks for rows whose gcNodeSource matches p_nodeSource. The display name
        /// is gcCommonSource from the first match, or "Other Source" if nothing matches. It stays
        /// StringDefault when the component cannot be created, the load fails, or no table comes
        /// back.
        /// </summary>
        private Result GetNodeSource(RateCodeType p_codeType, string p_nodeSource, out string p_displayName)
		{
			Result result = Result.Success;
            // The out parameter is set first so it has a value on every return path, including the
            // failure paths.
            p_displayName = NullDefault.StringDefault;
            IRateTableDetailCollection component;
            DataTable dtCommonSource = null;

			component = NewComponent(m_RATETABLEDETAILSMoniker, CurrentUser) as IRateTableDetailCollection;

			if(component != null)
			{
				// dtCommonSource starts as null and is filled through the ref parameter by the
				// load.
				result += component.LoadCommonSourceList(p_codeType, ref dtCommonSource);
                
                if (result.IsSuccess)
                {
					try
					{
						if (dtCommonSource != null)
						{
							// A null node source is treated as empty, and single quotes are
							// doubled. A value like O'Neil therefore becomes 'O''Neil' inside the
							// filter literal instead of ending it early.
							DataRow[] commonSourceRows = dtCommonSource.Select("gcNodeSource = '" + (p_nodeSource ?? string.Empty).Replace("'", "''") + "'");

                            if (commonSourceRows.Length > 0)
                            {                           
                                // The loop breaks after its first pass, so only the first matching
                                // row is used.
                                foreach (DataRow dtrCommonSource in commonSourceRows)
                                {
                                    p_displayName = Converter.CastToString(dtrCommonSource["gcCommonSource"]);
                                    break;
                                }
                            }
                            else
                            {
                                // This marks the case where the table loaded but had no row for
                                // this node source, which differs from the default left on
                                // failure.
                                p_displayName = "Other Source";
                            }
						}
					}
					catch(System.Exception excp)
					{
						// Exceptions from the filter, such as an unknown column, become an error
						// entry in the Result instead of propagating.
						result += new Result(this,WebAppletStatus.ExceptionError,ResultSeverity.Error,excp.ToString());						
					}
                }
			}
			else
			{
                result += new Result(this, WebAppletStatus.ErrorNullComponent, ResultSeverity.Error, "Unable to create component of RateTableDetailCollection in GetNodeSource().");
			}
    
            return result;
		}

        /// <summary>
        /// Same as the full overload, with the bullet shown.
        /// </summary>
        private Result AddLineItemTextTemplate(DynamicGUI dynamicGui, string textTemplateId, string labelId, string labelText, string groupAreaId, string toolTip)
        {
            return AddLineItemTextTemplate(dynamicGui, textTemplateId, labelId, labelText, groupAreaId, toolTip, true);
        }
    
        /// <summary>
        /// Adds a single-placeholder template 400 wide, then a left-aligned label 370 wide with a
        /// tooltip inside it. It then sets the parent to groupAreaId, so the next control the
        /// caller adds lands in that area rather than inside the template.
        /// </summary>
        private Result AddLineItemTextTemplate(DynamicGUI dynamicGui, string textTemplateId, string labelId, string labelText, string groupAreaId, string toolTip, bool showBullet)
        {
            Result result = Result.Success;
    
            result += dynamicGui.AddTextTemplate(textTemplateId, "{0}", 400, showBullet);
            dynamicGui.SetParent(textTemplateId);
            result += dynamicGui.AddLabel(labelId, labelText, NullDefault.StringDefault, true, DynamicGUI.ControlAlignment.Left, false, 370, toolTip);          
            dynamicGui.SetParent(groupAreaId);
            
            return result;
        }
    
    
        /// <summary>
        /// Entry point for the tab. It finds the calculation group area, builds a DynamicGUI on it,
        /// and renders the details section. The results section runs only if the details section
        /// succeeded. A missing group area or a missing line item is reported as an error, and
        /// nothing is rendered.
        /// </summary>
        private Result RenderCalculationTab()
        {
            Result result = Result.Success;

            GroupArea groupArea = FindControl(m_SWAP_CALCULATIONGroupArea) as GroupArea;

            if (groupArea != null)
            {
                DynamicGUI dynamicGUI = new DynamicGUI(groupArea);

                dynamicGUI.SetParent(m_SWAP_CALCULATIONGroupArea);

                ILineItem lineItem = CompList.GetByID("LineItem") as ILineItem;

                if (lineItem != null)
                {
                    result += RenderCalculationsDetailsSection(dynamicGUI, lineItem);

                    if (result.IsSuccess)
                    {
                        // The details section leaves the parent at "gaCalculationDetails".
                        // Resetting it here keeps the RESULTS group from being created under the
                        // DETAILS group.
                        dynamicGUI.SetParent(m_SWAP_CALCULATIONGroupArea);

                        result += RenderCalculationsResultsSection(dynamicGUI, lineItem);
                    }
                }
                else
                {
                    result += new Result(this, WebAppletStatus.ErrorNullComponent, ResultSeverity.Error, "NULL LineItem Component in RenderCalculationTab().");
                }
            }
            else
            {
                result += new Result(this, WebAppletStatus.ItemNotFound, ResultSeverity.Error, "Group Area not Found  in RenderSummaryGroupArea().");
            }

            return result;
        }

        /// <summary>
        /// Builds the DETAILS group with formula text. One-off and NSF types show a
        /// units-times-rates formula, and deposits show a fixed one. Other types show condition,
        /// units and penalty only when each one is set, plus the fixed-charge-in-advance formula
        /// for service-based recurring charges.
        /// </summary>
        private Result RenderCalculationsDetailsSection(DynamicGUI dynamicGUI, ILineItem lineItem)
        {
            Result result = Result.Success;
            // The type name comes from session state. Enum.Parse throws if the stored string is
            // null or does not name a LineItemSetUpType member.
            LineItemSetUpType lineItemType = (LineItemSetUpType)System.Enum.Parse(typeof(LineItemSetUpType), GetStringSessionValue(GetStateValue(_SVLINEITEMTYPE)));

            result += CreateDynamicGroupArea(dynamicGUI, "gaCalculationDetails", "32x32_CalulationsDetails.gif", "DETAILS");

            if (result.IsSuccess)
            {
                dynamicGUI.SetParent("gaCalculationDetails");

                if (lineItemType.Equals(LineItemSetUpType.OneoffChargeType) || lineItemType.Equals(LineItemSetUpType.NSFType))
                {
                    //You only want to add this formula if Apply Quantity is not checked.
                    string lstrFormula = "(Units x Rates)";

                    // With the indicator at No, the formula reads "(Units x Rates) x Quantity".
                    // With any other value it stays "(Units x Rates)".
                    if (lineItem.LineItemSetup.OneOffTypeIndicator == LineItemSetupOneOffOption.No)
                    {                        
                        lstrFormula = lstrFormula + " x Quantity";
                    }

                    result += dynamicGUI.AddEditBox("ebCalculationDetail", false, 56, "  Amount", "", 270, lstrFormula);
                }
                else if (lineItemType.Equals(LineItemSetUpType.DepositType))
                {
                    result += dynamicGUI.AddEditBox("ebCalculationDetail", false, 56, "  Amount", "", 270, "(Units x Rates)");
                }
                else
                {
                    // Each of the next three boxes appears only when its source differs from
                    // StringDefault, so a setup with none of them set adds no box here.
                    if (lineItem.LineItemSetup.ConditionFormula.SourceCode != NullDefault.StringDefault)
                    {
                        result += dynamicGUI.AddEditBox("ebCondition", false, 56, "  Condition", "", 471, lineItem.LineItemSetup.ConditionFormula.SourceCode);
                    }

                    if (lineItem.LineItemSetup.ValueFormula.SourceCode != NullDefault.StringDefault)
                    {
                        // This box shows the formula text together with the computed LineItemUnits
                        // as its value.
                        result += dynamicGUI.AddEditBox("ebUnits", false, 56, "  Units", Converter.CastToString(lineItem.LineItemUnits), 471, lineItem.LineItemSetup.ValueFormula.SourceCode);
                    }
                    if (lineItem.LineItemSetup.PenaltyCode.Code != NullDefault.StringDefault)
                    {
                        result += dynamicGUI.AddEditBox("ebPenalty", false, 56, "  Penalty", "", 471, lineItem.LineItemSetup.PenaltyCode.Code);
                    }

                    // This is the same recurring, service-based test used in the results section,
                    // so the formula row and the computed row appear together.
                    if (lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.RecurringCharge && lineItem.LineItemSetup.ServiceBasedTypeIndicator == LineItemSetupSrvBasedOption.Yes)
                    {
                        result += dynamicGUI.AddEditBox("ebFCIAEquation", false, 56, "  Amount", "", 471, "( Annual Amount / Frequency ) * ( Effective Days / Charge Days ) * # Periods");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the RESULTS group. One-off and NSF types go to RenderOneOffChargeTypes, and
        /// deposits go to RenderDepositTypes. Other types show the penalty if it is set and, for
        /// service-based recurring charges, the annual amounts and the fixed-charge-in-advance
        /// equation.
        /// </summary>
        private Result RenderCalculationsResultsSection(DynamicGUI dynamicGUI, ILineItem lineItem)
        {
            Result result = Result.Success;
      LineItemSetUpType lineItemType = (LineItemSetUpType)System.Enum.Parse(typeof(LineItemSetUpType), GetStringSessionValue(GetStateValue(_SVLINEITEMTYPE)));
            

            result += CreateDynamicGroupArea(dynamicGUI, "gaCalculationResults", "32x32_CalulationsResults.gif", "RESULTS");

            if (result.IsSuccess)
            {
                dynamicGUI.SetParent("gaCalculationResults");

                if (lineItemType.Equals(LineItemSetUpType.OneoffChargeType) || lineItemType.Equals(LineItemSetUpType.NSFType))
                {
                    result += RenderOneOffChargeTypes(dynamicGUI, lineItem);
                }
                else if (lineItemType.Equals(LineItemSetUpType.DepositType))
                {
                    result += RenderDepositTypes(dynamicGUI, lineItem);
                }
                else
                {
                    // The penalty box is shown only when the penalty differs from DecimalDefault.
                    if (lineItem.Penalty != NullDefault.DecimalDefault)
                    {
                        EditBox editBox = CreateEditBox("ebResultPenalty", false, 56, "  Penalty", 140, Converter.CastToString(lineItem.Penalty), "", EditBox.TextFormats.Currency, 2);

                        dynamicGUI.AddEditBox(editBox);
                    }

                    if (lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.RecurringCharge && lineItem.LineItemSetup.ServiceBasedTypeIndicator == LineItemSetupSrvBasedOption.Yes)
                    {
                        // Both totals start at DecimalDefault. Only rates with a fixed-charge
                        // from-date contribute, and only amounts above DecimalDefault are added.
                        // For example, dated rates with full amounts 1200 and 600 add 1800 to the
                        // full total.
                        decimal lAnnualFullAmount = NullDefault.DecimalDefault, lAnnualProratedAmount = NullDefault.DecimalDefault;

                        foreach (ILineItemRate lineItemRate in lineItem.LineItemRates)
                        {
                            if (lineItemRate.FixedChgFromDate != NullDefault.DateTimeDefault)
                            {
                                if (lineItemRate.CalculationDetail.ProratedAmount > NullDefault.DecimalDefault)
                                {
                                    lAnnualProratedAmount += lineItemRate.CalculationDetail.ProratedAmount;
                                }

                                if (lineItemRate.CalculationDetail.FullAmount > NullDefault.DecimalDefault)
                                {
                                    lAnnualFullAmount += lineItemRate.CalculationDetail.FullAmount;
                                }
                            }
                        }

                        EditBox annualEditBox = CreateEditBox("ebAnnual", false, 140, "  Annual Amount", 275, lAnnualFullAmount.ToString(), "Annual Amount specified in rate table.", EditBox.TextFormats.Currency, 2);

                        dynamicGUI.AddEditBox(annualEditBox);

                        EditBox proratedAnnualEditBox = CreateEditBox("ebProratedAnnual", false, 140, "  Prorated Annual Amount", 275, lAnnualProratedAmount.ToString(), "Annual Amount if prorated during the course of a rate change.", EditBox.TextFormats.Currency, 2);

                        dynamicGUI.AddEditBox(proratedAnnualEditBox);

                        //Now use existing one for display eqution:

                        decimal lAnnualAmount = lAnnualFullAmount;

                        // If any prorated amount was added, the equation uses the prorated annual
                        // total instead of the full total.
                        if (lAnnualProratedAmount > NullDefault.DecimalDefault)
                        {
                            lAnnualAmount = lAnnualProratedAmount;
                        }

                        // The equation uses only the first rate's period figures. The count check
                        // keeps the index from running past an empty collection.
                        if (lineItem.LineItemRates.Count > 0)
                        {
                            ILineItemRate lineItemRate = (ILineItemRate)lineItem.LineItemRates[0];

                            // This builds display text only, and the result shown is the stored
                            // LineItemAmount. For example, annual 1200, 12 periods per year, 15
                            // charge days, 30 period days and 1 period give "( (1200 / 12 )  * (15
                            // / 30) * 1 = 50" when the amount is 50.
                            string lstrEquation = "( (" + lAnnualAmount.ToString() + " / " + lineItemRate.FixedChgPeriodsInYear.ToString() + " )  * (" + lineItemRate.FixedChgChargeDays.ToString() + " / " + lineItemRate.FixedChgPeriodDays.ToString() + ") * " + lineItemRate.FixedChgNumberPeriods.ToString() + " = " + lineItem.LineItemAmount.ToString();

                            string lstrToolTip = "Fixed Charge in Advance calculation using Annual Amount returned from Rate Table (see Rate Table tab).";

                            // The box ID carries the first rate's key, which keeps it distinct
                            // from the "ebFCIAEquation" box in the details section.
                            EditBox amountEditBox = CreateEditBox("ebFCIAEquation" + lineItemRate.LineItemRateKey.ToString(), false, 140, "  Amount", 500, lstrEquation, lstrToolTip);

                            dynamicGUI.AddEditBox(amountEditBox);
                        }
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Charges with the one-off indicator at No get one box per loaded charge. Any other value
        /// shows a single total of the line item's transactions.
        /// </summary>
        private Result RenderOneOffChargeTypes(DynamicGUI dynamicGUI, ILineItem lineItem)
        {
            Result result = Result.Success;
            if (lineItem.LineItemSetup.OneOffTypeIndicator == LineItemSetupOneOffOption.No)
            {
                result += RenderNormalOneOffChargeTypes(dynamicGUI, lineItem);
            }
            else
            {
                result += RenderSurchargeDiscountTypes(dynamicGUI, lineItem);
            }

            return result;
        }

        /// <summary>
        /// Collects the one-off charge keys from the line item's transactions, loads their details
        /// into the shared collection from CompList, and adds one currency box per charge. If no
        /// keys are found, nothing is added and the call succeeds.
        /// </summary>
        private Result RenderNormalOneOffChargeTypes(DynamicGUI dynamicGUI, ILineItem lineItem)
        {
            Result result = Result.Success;
            ArrayList oneOffChargeKeys = new ArrayList();

            result += GetOneoffChargeKey(lineItem.AccountTransactions, out oneOffChargeKeys);

            if (result.IsSuccess && oneOffChargeKeys.Count > NullDefault.IntDefault)
            {
                IOneoffChargeCollection oneOffCharges = CompList.GetByID(m_ONEOFFCHARGES) as IOneoffChargeCollection;

                if (oneOffCharges != null)
                {
                    result += oneOffCharges.LoadOneoffChargesDetails(oneOffChargeKeys);

                    if (result.IsSuccess)
                    {
                        string lstrTotal = NullDefault.StringDefault;

                        foreach (IOneoffCharge lOneOffCharge in oneOffCharges)
                        {
                            // A subtotal of 25 with quantity 3 gives the tooltip "Total Amount
                            // charged ( 25 ) x 3".
                            lstrTotal = "Total Amount charged ( " + Converter.CastToString(lOneOffCharge.Subtotal) + " )";

                            // This checks each charge's own setup, not the line item's, to decide
                            // whether the quantity factor appears.
                            if (lOneOffCharge.LineItemSetup.OneOffTypeIndicator == LineItemSetupOneOffOption.No)
                            {
                                lstrTotal = lstrTotal + " x " + lOneOffCharge.Quantity;
                            }

                            EditBox amountEditBox = CreateEditBox("ebAmount" + Converter.CastToString(lOneOffCharge.OneoffChargeKey), false, 56, "  Amount", 128, Converter.CastToString(lOneOffCharge.Amount), lstrTotal, EditBox.TextFormats.Currency, 2);

                            result += dynamicGUI.AddEditBox(amountEditBox);
                        }
                    }
                }
                else
                {
                    result += new Result(this, WebAppletStatus.ErrorNullComponent, ResultSeverity.Error, " Not able to allocate memory to One-off Collection object in RenderCalculationsResultsSection().");
                }
            }

            return result;
        }

        /// <summary>
        /// Shows one currency box, keyed by the line item key, with the sum of the line item's
        /// transactions as both its value and its tooltip total.
        /// </summary>
        private Result RenderSurchargeDiscountTypes(DynamicGUI dynamicGUI, ILineItem lineItem)
        {
            Result result = Result.Success;

            decimal totalLineItemAmounts = lineItem.AccountTransactions.GetSumTransactionsForLineItem();

            string lstrTotal = "Total Amount charged ( " + Converter.CastToString(totalLineItemAmounts) + " )";

            EditBox amountEditBox = CreateEditBox("ebAmount" + Converter.CastToString(lineItem.LineItemKey), false, 56, "  Amount", 128, Converter.CastToString(totalLineItemAmounts), lstrTotal, EditBox.TextFormats.Currency, 2);

            result += dynamicGUI.AddEditBox(amountEditBox);

            return result;
        }

        /// <summary>
        /// Mirrors the one-off path for deposits: it gathers the deposit charge keys, loads their
        /// details into the CompList collection, and adds one box per deposit charge. If no keys
        /// are found, nothing is added.
        /// </summary>
        private Result RenderDepositTypes(DynamicGUI dynamicGUI, ILineItem lineItem)
        {
            Result result = Result.Success;
            ArrayList deposit = new ArrayList();

            result += GetDepositChargeKey(lineItem.DepositTransactions, out deposit);

            if (result.IsSuccess && deposit.Count > NullDefault.IntDefault)
            {
                IDepositChargeCollection depositCharges = CompList.GetByID(m_DEPOSITCHARGES) as IDepositChargeCollection;

                if (depositCharges != null)
                {
                    result += depositCharges.LoadDepositChargesDetails(deposit);

                    if (result.IsSuccess)
                    {
                        string lstrTotal = NullDefault.StringDefault;

                        foreach (IDepositCharge lDepositCharge in depositCharges)
                        {
                            // For deposits, the tooltip repeats the charge amount itself.
                            lstrTotal = "Total Amount charged ( " + Converter.CastToString(lDepositCharge.Amount) + ") ";

                            EditBox amountEditBox = CreateEditBox("ebAmount" + Converter.CastToString(lDepositCharge.DepositChargeKey), false, 56, "  Amount", 128, Converter.CastToString(lDepositCharge.Amount), lstrTotal, EditBox.TextFormats.Currency, 2);

                            result += dynamicGUI.AddEditBox(amountEditBox);
                        }
                    }
                }
                else
                {
                    result += new Result(this, WebAppletStatus.ErrorNullComponent, ResultSeverity.Error, " Not able to allocate memory to deposit Charge Collection object in RenderCalculationsResultsSection().");
                }
            }

            return result;
        }

        /// <summary>
        /// Creates a new adjustment collection, loads details for the given keys into a table,
        /// fills in the applied amounts, and binds the table to "grdAdjustment". An empty table
        /// binds nothing and returns success. Each failing step adds its own error entry on top of
        /// whatever the failed call already reported.
        /// </summary>
        private Result PopulateCreditAdjustmentGrid(IAccountTransactionCollection p_objReferencedCreditAccountTransactions, ArrayList p_arrAdjustmentKey, string p_strLineItemType)
        {
	        Result result = Result.Success;

            IAdjustmentCollection objAdjs = NewComponent(m_ADJUSTMENTSMoniker, CurrentUser) as IAdjustmentCollection;
            
            if(objAdjs != null)
            {            
                DataTable dtblAdjustments = null;
                
                result += objAdjs.LoadAdjustmentDetails(p_arrAdjustmentKey, ref dtblAdjustments);
                
                if(result.IsSuccess)
                {
                    if(dtblAdjustments.Rows.Count > NullDefault.IntDefault)
                    {
                        //Get the Applied Amounts Against AdjustmentKeys
                        result += GetAppliedAmountAgainstAdjustment(p_objReferencedCreditAccountTransactions, dtblAdjustments, p_strLineItemType);
                        if(result.IsSuccess)
                        {
                            // The direct cast throws if the control found is not a Grid. A null
                            // result passes through to the check below.
                            Grid grid = (Grid)FindControl("grdAdjustment");
                            if(grid != null)
                            {
                                grid.AddData(dtblAdjustments);
                            }
                            else
                            {
                                result += new Result(this, WebAppletStatus.ItemNotFound, ResultSeverity.Error, "Adjustment Grid Not found in PopulateCreditAdjustmentGrid()");
                            }
                        }
                        else
                        {
                            result += new Result(this, WebAppletStatus.ExceptionError, ResultSeverity.Error, "GetAppliedAmountAgainstAdjustment method has failed in PopulateCreditAdjustmentGrid()");
                        }
                    }
                }
                else
                {
                   result += new Result(this, WebAppletStatus.ExceptionError, ResultSeverity.Error,"LoadAdjustmentDetails method has failed in PopulateCreditAdjustmentGrid()");
                }
            }
            else
            {
                result += new Result(this, WebAppletStatus.ErrorNullComponent, ResultSeverity.Error, "Null Adjustment Object in PopulateCreditAdjustmentGrid()");
            }
	        return result;
        }

        /// <summary>
        /// Works like the adjustment grid, but takes the payment collection from CompList instead
        /// of creating one. It fills the applied amounts from the given transactions and binds the
        /// table to "grdPayments". An empty table binds nothing and returns success.
        /// </summary>
        private Result PopulatePaymentGrid(IAccountTransactionCollection p_objAccountTransactions, ArrayList p_arrPayKey)
        {
            Result result = Result.Success;

            IPaymentCollection objPays = CompList.GetByID(m_PAYMENTS) as IPaymentCollection;

            if(objPays != null)
            {            
                DataTable dtblPayments = null;

                result += objPays.LoadPaymentDetailsForLineItem(p_arrPayKey, ref dtblPayments);

                if(result.IsSuccess)
                {
                    if(dtblPayments.Rows.Count > NullDefault.IntDefault)
                    {
                        //Get the Applied Amounts Against PaymentKeys
                        result += GetAppliedAmountAgainstPayment(p_objAccountTransactions, dtblPayments);

                        if(result.IsSuccess)
                        {
                            // The direct cast throws if the control found is not a Grid. A null
                            // result is reported as not found below.
                            Grid grid = (Grid)FindControl("grdPayments");
                            if(grid != null)
                            {
                                grid.AddData(dtblPayments);
                            }
                            else
                            {
                                result += new Result(this, WebAppletStatus.ItemNotFound, ResultSeverity.Error,"grdPayments Not found in PopulatePaymentGrid()");
                            }
                        }
                        else
                        {
                           result += new Result(this, WebAppletStatus.ExceptionError, ResultSeverity.Error,"GetAppliedAmountAgainstPayment method has failed in PopulatePaymentGrid()");
                        }
                    }
                }
                else
                {
                    result += new Result(this, WebAppletStatus.ExceptionError, ResultSeverity.Error, "LoadPaymentDetailsForLineItem method has failed in PopulatePaymentGrid()");
                }
            }
            else
            {
                result += new Result(this, WebAppletStatus.ErrorNullComponent, ResultSeverity.Error, "Null Payment Object in PopulatePaymentGrid()");
            }

            return result;
        }
        #endregion Private Routines
    }
}
