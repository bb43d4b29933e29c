/*
 * Builds the sections of a line item's tab in the line item infoviewer applet. These are the
 * credit adjustment grids, a balances panel, per-adjustment debit details, and an information
 * area, which can be followed by one-off, NSF, deposit or surcharge grids. Each render method adds
 * a titled group area to the DynamicGUI and makes it the parent of what follows. It then either
 * adds text rows directly or places a UserControlContainer and swaps a user control into it. Every
 * step folds its Result into a running total, and most later steps run only while that total is
 * still successful. Two helpers choose which rate's units are shown and total those units across
 * related rates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using StringCollection = System.Collections.Specialized.StringCollection;
using Welririx.AcctMgnt;
using Welririx.AcctMgnt.DepositComponents;
using Welririx.AcctMgnt.LineItemComponents;
using Welririx.AcctMgnt.ServiceComponents;
using Welririx.CC;
using Welririx.CC.EventJournalExtracts;
using Welririx.CC.LocationComponents;
using Welririx.CI;
using Welririx.CM;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Collections;
using Welririx.Core.Configuration;
using Welririx.Core.ConfigurationNew;
using Welririx.Core.ConfigurationNew.Derived;
using Welririx.Core.ConfigurationNew.Derived.RateTable;
using Welririx.Core.ConfigurationNew.Derived.Collections;
using Welririx.Core.ConfigurationNew.Derived.CRM;
using Welririx.Core.ConfigurationNew.Derived.Person;
using Welririx.Core.ConfigurationNew.Derived.UseCase;
using Welririx.Core.Expression;
using Welririx.Core.Log;
using Welririx.Core.NameValue;
using Welririx.Core.RateTable;
using Welririx.Core.Security;
using Welririx.Core.User;
using Welririx.Core.WorkFlow;
using Welririx.GI;
using Welririx.Resources;
using Welririx.Resources.PersonComponents;
using Welririx.Resources.RateTable;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using AssetBase = Welririx.CC.LocationComponents.AssetBase;
using IAsset = Welririx.CC.LocationComponents.IAsset;
using IAssetCollection = Welririx.CC.LocationComponents.IAssetCollection;
using Label = Welririx.UI.Web.Controls.Label;

namespace Welririx.Billing
{
    /// <summary>
    /// Provides the Activity additional tabs Infoviewer user interface for applet 'Line Item'.
    /// </summary>
    public partial class ManageLineItemInfoviewerApplet : InfoViewerApplet
    {
        #region Private methods

        /// <summary>
        /// Renders the ADJUSTMENTS group area and loads the credit adjustment grid control into it.
        /// The two key lists decide which of the two grids inside that control get filled. The line
        /// item type is passed through to both populate methods.
        /// </summary>
        private Result RenderLineItemCreditAdjustmentGridSection( DynamicGUI p_dynamicGUI, IAccountTransactionCollection p_referencedCreditAccountTransactions, ArrayList p_adjustmentKeys, ArrayList p_depositAdjustmentKeys, string p_lineItemType)
        {
            // Results are combined with +=, so one failing step leaves the whole section
            // unsuccessful while later steps still add their own results.
            Result result = Result.Success;

            // The container and grids are built only when the group area was created, because the
            // container is parented to it by name.
            result += CreateDynamicGroupArea(p_dynamicGUI, "gaLineItemAdjustments", "32x32_Adjustments.gif","ADJUSTMENTS");

            if ( result.IsSuccess )
            {
                p_dynamicGUI.SetParent("gaLineItemAdjustments");
                UserControlContainer uccForLineItemGridSelect = new UserControlContainer();
                uccForLineItemGridSelect.ID = "uccUserControlContainerForAdjustment";
                uccForLineItemGridSelect.ResizesToContent = true;
                uccForLineItemGridSelect.FollowsBottomEdge = false;
                uccForLineItemGridSelect.FollowsRightEdge = false;
                // The width comes from m_HEIGHT_LINEITEM_INFOVIEWERPage in pixels.
                // ResizesToContent is true, so the height follows the grid rather than being
                // fixed.
                uccForLineItemGridSelect.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);
                // UserControlContainer control cannot be added to dynamic view automatically.
                result += p_dynamicGUI.AddUserContrlContainer(uccForLineItemGridSelect);
                // SwapView targets the container's decorated ID, so it must come after
                // AddUserContrlContainer has put that container on the page. The populate calls
                // come after the swap, so the swapped control is in place when they run.
                result += SwapView(GetDecoratedName("uccUserControlContainerForAdjustment"), PagePath + "/LineItemInfoviewerLineItemTabCreditAdjustmentGridSwap.ascx");
                // The two checks are independent. An empty key list leaves its grid unfilled, and
                // both grids are filled when both lists have entries.
                if(p_adjustmentKeys.Count>NullDefault.IntDefault)
                    result += this.PopulateCreditAdjustmentGrid(p_referencedCreditAccountTransactions, p_adjustmentKeys, p_lineItemType);

                if (p_depositAdjustmentKeys.Count>NullDefault.IntDefault)
                    result += this.PopulateCreditDepositAdjustmentGrid(p_depositAdjustmentKeys, p_lineItemType);
            }                        

            return result;
        }

        /// <summary>
        /// Render Line Item Balances Information details.
        /// </summary>
        /// <param name="p_dynamicGUI"></param>
        private Result RenderLineItemBalancesSection( DynamicGUI p_dynamicGUI )
        {
            // Renders the BALANCES group area with a fixed-size container, swaps the balances
            // control into it, and binds the current line item to that control.
            Result result = Result.Success;
            // The line item is read from the component list before any controls exist. It is used
            // only after the swap, in SetUnboundControlValue.
            ILineItem  currentLineItem = CompList.GetByID("LineItem") as ILineItem;

            result += CreateDynamicGroupArea(p_dynamicGUI, "gaLineItemTabBalances", "32x32_LineItemBalances.gif", "BALANCES");
            
            if ( result.IsSuccess )
            {
                p_dynamicGUI.SetParent("gaLineItemTabBalances");
                UserControlContainer uccForLineItemBalances = new UserControlContainer();
                uccForLineItemBalances.ID = "uccLineItemTabUserControlContainer";
                // Unlike the grid containers, this one does not resize to its content. It uses the
                // fixed 130-pixel height set below.
                uccForLineItemBalances.ResizesToContent = false;
                uccForLineItemBalances.FollowsBottomEdge = false;
                uccForLineItemBalances.FollowsRightEdge = false;
                uccForLineItemBalances.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);
                uccForLineItemBalances.Height = Unit.Pixel(130);
                // UserControlContainer control cannot be added to dynamic view automatically.
                result += p_dynamicGUI.AddUserContrlContainer(uccForLineItemBalances);
                result += SwapView(GetDecoratedName("uccLineItemTabUserControlContainer"), PagePath + "/LineItemInfoviewerLineItemTabBalancesSwap.ascx");
                // Runs after the swap, so the controls of the swapped balances control exist when
                // the line item is bound to them under the name "LineItem".
                result += SetUnboundControlValue(currentLineItem, "LineItem");
            }

            return result;
        }

        /// <summary>
        /// Render line item adjustment information details.
        /// </summary>
        /// <param name="p_objDynamicGUI"></param>
        private Result RenderLineItemDebitAdjustmentInformationSection( DynamicGUI p_objDynamicGUI )
        {
            // Renders one nested group area per adjustment in the m_ADJUSTMENTS collection under a
            // shared INFORMATION area. Each area shows only the fields that differ from their null
            // defaults.
            Result result          = Result.Success;

            result += CreateDynamicGroupArea(p_objDynamicGUI, "gaLineItemTabInformation", "32x32_LineItemInfo2.gif", "INFORMATION");
            
            if ( result.IsSuccess )
            {
                // The adjustments come from the component list rather than from the current line
                // item. A missing collection becomes an error result instead of an empty section.
                IAdjustmentCollection adjustments = CompList.GetByID(m_ADJUSTMENTS) as IAdjustmentCollection;
                if( adjustments != null )
                {
                    foreach( IAdjustment adjustment in adjustments )
                    {
                        // Once any adjustment's rows fail, the remaining adjustments are skipped.
                        // Their group areas and rows are not created.
                        if ( result.IsSuccess )
                        {
                            p_objDynamicGUI.SetParent("gaLineItemTabInformation");
                            // Every ID for an adjustment is suffixed with its key, so the control
                            // IDs stay distinct across adjustments. For keys 12 and 15 the areas
                            // are "gaLineItemTabInformation12" and "gaLineItemTabInformation15".
                            string groupAreaName = "gaLineItemTabInformation" + Converter.CastToString(adjustment.AdjustmentKey);
                            result += CreateDynamicGroupArea(p_objDynamicGUI, groupAreaName, "","");
                            // The "Adjusted By" row appears only when the adjuster's first name
                            // differs from the null default string. The last name is appended with
                            // no check.
                            if ( adjustment.AdjustedBy.Contact.Identity.FirstName != NullDefault.StringDefault )
                            {
                                p_objDynamicGUI.SetParent(groupAreaName);
                                result += CreateDynamicTemplate(p_objDynamicGUI, 500, "AdjustedBy" + Converter.CastToString(adjustment.AdjustmentKey), "Adjusted By " + adjustment.AdjustedBy.Contact.Identity.FirstName + " " + adjustment.AdjustedBy.Contact.Identity.LastName);
                            }

                            if ( adjustment.AdjustmentDateTime != NullDefault.DateTimeDefault )
                            {
                                p_objDynamicGUI.SetParent(groupAreaName);
                                result += CreateDynamicTemplate(p_objDynamicGUI, 500, "AdjustedOn" + Converter.CastToString(adjustment.AdjustmentKey), "Adjusted On " + adjustment.AdjustmentDateTime.Date.ToShortDateString());
                            }

                            // The test is on the reason code, but the row shows the reason's
                            // description.
                            if ( adjustment.Reason.Code != NullDefault.StringDefault )
                            {
                                p_objDynamicGUI.SetParent(groupAreaName);
                                result += CreateDynamicTemplate(p_objDynamicGUI, 500, "AdjustmentReason" + Converter.CastToString(adjustment.AdjustmentKey), "Adjustment Reason " + adjustment.Reason.Description);
                            }

                            // The comment takes two controls: a "Comments" heading row and then an
                            // indented label that holds the comment text itself.
                            if ( adjustment.Comments.Text != NullDefault.StringDefault )
                            {
                                p_objDynamicGUI.SetParent(groupAreaName);
                                result += CreateDynamicTemplate(p_objDynamicGUI, 500, "Comments" + Converter.CastToString(adjustment.AdjustmentKey), "Comments");
                                p_objDynamicGUI.SetParent(groupAreaName);
                                // The comment text is HTML-encoded and prefixed with two &nbsp;
                                // entities. With SetInnerHtml set on the label, the entities
                                // render as spaces while any markup in the comment shows as
                                // literal characters.
                                p_objDynamicGUI.AddTextTemplateAndLabel("ttAdjustmentComment" + Converter.CastToString(adjustment.AdjustmentKey), "lblAdjustmentComment" + Converter.CastToString(adjustment.AdjustmentKey), "&nbsp;&nbsp;" + HttpUtility.HtmlEncode(adjustment.Comments.Text), 300, DynamicGUI.ControlIndentation.Child);
                                // The label is found by its suffixed ID right after
                                // AddTextTemplateAndLabel creates it, so the ID here must match
                                // the one passed above.
                                Label lblAdjustmentComment = FindControl("lblAdjustmentComment" + Converter.CastToString(adjustment.AdjustmentKey)) as Label;
                                lblAdjustmentComment.SetInnerHtml = true;
                            }
                        }
                    }
                }
                else
                {
                    // This error is added only when the collection itself is null. An empty
                    // collection renders just the outer group area with no error.
                    result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL Adjustment Collection object in RenderLineItemDebitAdjustmentInformationSection().");
                }
            }                        

            return result;                        
        }

        /// <summary>
        /// Get Converted Units Amount
        /// </summary>
        /// <param name="unitOfMeasureRate"></param>
        /// <param name="split"></param>
        /// <returns></returns>
        private double GetConvertedUnitsAmount(ILineItemRate unitOfMeasureRate, bool split)
        {
            // Totals the units of every rate related to the given rate. With split, related means
            // the same rate table node source; otherwise it means the same rate table detail key.
            // For example, with rates A (key 5, 10 units), B (key 5, 15 units) and C (key 7, 4
            // units), picking A without split gives 25.
            ILineItem lineItem = unitOfMeasureRate.LineItem;
            // The percentage test uses only the given rate's type. That choice then decides, for
            // every summed rate, whether TotalBillableUsage or ConvertedUnits is added.
            bool isPercentageBased = unitOfMeasureRate.CalculationDetail.RateTableDetail.RateType ==
                                     RateTableRateType.Percentage;
            double result = NullDefault.DoubleDefault;

            // Get the sum of unit based billing.
            if (split)
                result =
                    lineItem.LineItemRates.Cast<ILineItemRate>().Where(
                        x => x.CalculationDetail.RateTableDetail.NodeSource ==
                             unitOfMeasureRate.CalculationDetail.RateTableDetail.NodeSource).Sum(
                                 x => isPercentageBased ? x.CalculationDetail.TotalBillableUsage : x.CalculationDetail.ConvertedUnits);
            else
                result =
                    lineItem.LineItemRates.Cast<ILineItemRate>().Where(
                        x => x.CalculationDetail.RateTableDetail.RateTableDetailKey ==
                             unitOfMeasureRate.CalculationDetail.RateTableDetail.RateTableDetailKey).Sum(
                                 x => isPercentageBased ? x.CalculationDetail.TotalBillableUsage : x.CalculationDetail.ConvertedUnits);

            // Add prorate step rate change.
            if (CheckProrateStepsRateChange(lineItem))
            {
                // When CheckProrateStepsRateChange reports a prorate step rate change, the rates
                // flagged IsProrateStepsRateChange are grouped by node source, node name and rate
                // type. GroupBy keeps the order in which keys first appear, so the first group is
                // the one holding the earliest flagged rate in LineItemRates.
                List<ILineItemRate> prorateStepRates = lineItem.LineItemRates.Cast<ILineItemRate>().Where(x => x.CalculationDetail.IsProrateStepsRateChange).GroupBy(x => x.CalculationDetail.RateTableDetail.NodeSource + "_" + x.CalculationDetail.RateTableDetail.NodeName + "_" + x.CalculationDetail.RateTableDetail.RateType.ToString()).FirstOrDefault().ToList();
                // This sum replaces the total computed above rather than adding to it, and it uses
                // the same percentage-based choice of field.
                result = prorateStepRates.Sum(x => isPercentageBased ? x.CalculationDetail.TotalBillableUsage : x.CalculationDetail.ConvertedUnits);
            }

            return result;
        }

        /// <summary>
        /// Gets the unit of measure line item rate.
        /// </summary>
        /// <param name="lineItem">The line item.</param>
        /// <param name="split">The 'split' flag value.</param>
        /// <returns>The unit of measure line item rate.</returns>
        private ILineItemRate GetUnitOfMeasureLineItemRate(ILineItem lineItem, bool split)
        {
            // Chooses the rate whose units and unit of measure are shown. With split, this is the
            // first rate whose node source equals m_METERSIZENODESOURCE. Otherwise it is the first
            // block, percentage or plain rate.
            ILineItemRate result;

            if (split)
                result = lineItem.LineItemRates.Cast<ILineItemRate>().FirstOrDefault(x => x.CalculationDetail.RateTableDetail.NodeSource == m_METERSIZENODESOURCE);
            else
                result = lineItem.LineItemRates.Cast<ILineItemRate>().FirstOrDefault(x => x.CalculationDetail.RateTableDetail.RateType == RateTableRateType.BlockRate || x.CalculationDetail.RateTableDetail.RateType == RateTableRateType.Percentage || x.CalculationDetail.RateTableDetail.RateType == RateTableRateType.Rate);

            // When no rate matches, the first rate in LineItemRates is used. The caller checks the
            // rate count before calling.
            if (result == null)
                result = (ILineItemRate)lineItem.LineItemRates[0];

            return result;
        }

        /// <summary>
        /// Render line item information details.
        /// </summary>
        /// <param name="dynamicGUI"></param>
        /// <param name="lineItemType"></param>
        private Result RenderLineItemInformationSection(DynamicGUI dynamicGUI, string lineItemType)
        {
            // Chooses the information layout by the lineItemType string. Debit adjustments and
            // debit deposit adjustments have their own renderers. Every other type gets the
            // general information area and, depending on type and setup, extra grids plus penalty
            // or refund details.
            Result result = Result.Success;
            ILineItem currentLineItem = CompList.GetByID("LineItem") as ILineItem;

            if (lineItemType.Equals("DebitAdjustmentType"))
            {
                result += RenderLineItemDebitAdjustmentInformationSection(dynamicGUI);
            }
            else if (lineItemType.Equals("DebitDepositAdjustmentType"))
            {
                result += RenderLineItemDebitDepositAdjustmentInformationSection(dynamicGUI);
            }
            else
            {
                // Each display string starts as the null default string, and the matching row is
                // added later only if the string was set.
                string typeIndicator = NullDefault.StringDefault;
                string serviceOption = NullDefault.StringDefault;
                string multiplierValue = NullDefault.StringDefault;
                string quantityValue = NullDefault.StringDefault;
                string exemptIndicator = NullDefault.StringDefault;
                string penaltyIndicator = NullDefault.StringDefault;
                string surchargeIndicator = NullDefault.StringDefault;
                string usageValue = NullDefault.StringDefault;

                // Line item type indicator (Service or Balance forward Based).
                if (currentLineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.ServiceBased)
                {
                    typeIndicator = "Service Based";
                }
                
                // Line item reading based option value display.
                if (currentLineItem.LineItemSetup.ServiceBasedTypeIndicator == LineItemSetupSrvBasedOption.ReadingBased)
                {
                    serviceOption = "Reading Based";
                }

                //line item is exempt indicator.
                if (currentLineItem.LineItemSetup.IsDelinquencyExempt)
                {
                    exemptIndicator = "Delinquency Exempt";
                }

                // Line item surcharge indicator.
                if (currentLineItem.LineItemSetup.OneOffTypeIndicator == LineItemSetupOneOffOption.Surcharge)
                {
                    surchargeIndicator = "Surcharge";
                }                    
                // Units and quantity are gathered only for users holding the "Utility Billing"
                // license. The rows that show them check the same license again.
                if (CurrentUser.HasLicense("Utility Billing"))
                {
                    // Units display come from LineItem RateRecord.
                    if (currentLineItem.LineItemRates.Count > NullDefault.DoubleDefault)
                    {
                        double convertedUnitsAmount = NullDefault.DoubleDefault;
                        bool split = false;

                        // Unit are totaled from RateRecord when setup is set and if 'Split Rates By Meter Size' flag is selected
                        //  and if 'By Service' mode.
                        if ((bool)this.GetStateValue(m_SVMETERSIZEBASED) && (RateTableConfig.MeterSizeProcessingMode)this.GetStateValue(m_SVMETERSIZEPROCESSINGMODE) == RateTableConfig.MeterSizeProcessingMode.ByService)
                        {
                            split = true;
                        }

                        ILineItemRate unitOfMeasureLineItemRate;
                        if (split)
                        {
                            unitOfMeasureLineItemRate = GetUnitOfMeasureLineItemRate(currentLineItem, true);
                            convertedUnitsAmount = GetConvertedUnitsAmount(unitOfMeasureLineItemRate, true);
                        }
                        else
                        {
                            unitOfMeasureLineItemRate = GetUnitOfMeasureLineItemRate(currentLineItem, false);
                            convertedUnitsAmount = GetConvertedUnitsAmount(unitOfMeasureLineItemRate, false);
                        }

                        if (unitOfMeasureLineItemRate != null)
                        {
                            // With a converted amount of 25 the text becomes "Units 25". The
                            // rate's unit of measure is appended after a space when the service's
                            // asset type is neither NotApplicable nor NoAsset.
                            multiplierValue = "Units " + Converter.CastToString(convertedUnitsAmount);
                            if (unitOfMeasureLineItemRate.AccountService.ServiceOptions.AssetType != ServiceDefinitionAssetType.NotApplicable && unitOfMeasureLineItemRate.AccountService.ServiceOptions.AssetType != ServiceDefinitionAssetType.NoAsset)
                            {
                                multiplierValue = multiplierValue + " " + unitOfMeasureLineItemRate.CalculationDetail.UnitOfMeasure;
                            }
                        }
                    }

                    // Binding quantity sessionvalue placed from WF to grid data.
                    object sessionValue = this.GetStateValue(m_SVSUMOFONEOFFCHARGEQUANTITIES);

                    // The summed one-off charge quantities are read from state as a string. The
                    // Quantity row is set only when that string differs from the null default.
                    string strValue = GetStringSessionValue(sessionValue);

                    if (strValue != NullDefault.StringDefault)
                    {
                        quantityValue = "Quantity " + strValue;
                    }
                }

                string strFeeAppliedDate = NullDefault.StringDefault;
                double doubleFeeQuantity = NullDefault.DoubleDefault;
                // A fee component is created on every call. It is loaded only for the Account
                // billing family and only when the line item has a transaction to take the
                // application fee key from.
                Welririx.CDR.IFee fee = NewComponent("Welririx.CDR.Fee", CurrentUser) as Welririx.CDR.IFee;

                // Get Fee information
                if (currentLineItem.LineItemSetup.BillingFamily == BillingFamily.Account)
                {
                    // Deposit line items take the fee key from their first deposit transaction.
                    // All other types take it from their first account transaction.
                    if (currentLineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.Deposit)
                    {
                        if (currentLineItem.DepositTransactions.Count > NullDefault.IntDefault)
                        {
                            fee.ApplicationFeeKey = ((IDepositTransaction)currentLineItem.DepositTransactions[0]).ApplicationFee.ApplicationFeeKey;
                            result += fee.LoadByKey();
                        }
                    }
                    else if (currentLineItem.AccountTransactions.Count > NullDefault.IntDefault)
                    {
                        fee.ApplicationFeeKey = ((IAccountTransaction)currentLineItem.AccountTransactions[0]).ApplicationFee.ApplicationFeeKey;
                        result += fee.LoadByKey();
                    }

                    // If no fee was loaded, the applied date and quantity keep their defaults and
                    // their rows are not shown.
                    if (fee.IsLoaded)
                    {
                        // AppliedDateTime.ToString() uses the current culture's date and time
                        // format, so the "Applied On" text follows the server's culture.
                        strFeeAppliedDate = fee.AppliedDateTime.ToString();
                        doubleFeeQuantity = fee.Quantity;
                    }
                }

                // The INFORMATION area is created only after all values are gathered. Rows are
                // added in the order below only if the result is still successful at this point.
                result += CreateDynamicGroupArea(dynamicGUI, "gaLineItemTabInformation", "32x32_LineItemInfo2.gif","INFORMATION");

                if (result.IsSuccess)
                {
                    if (usageValue != NullDefault.StringDefault)
                    {
                        dynamicGUI.SetParent("gaLineItemTabInformation");
                        result += CreateDynamicTemplate(dynamicGUI, 500, "Usage", usageValue);
                    }

                    if (CurrentUser.HasLicense("Utility Billing") && multiplierValue != NullDefault.StringDefault)
                    {
                        dynamicGUI.SetParent("gaLineItemTabInformation");
                        result += CreateDynamicTemplate(dynamicGUI, 500, "Units", multiplierValue);
                    }


                    if (exemptIndicator != NullDefault.StringDefault)
                    {
                        dynamicGUI.SetParent("gaLineItemTabInformation");
                        result += CreateDynamicTemplate(dynamicGUI, 500, "DelinquencyExempt", exemptIndicator);
                    }

                    if (typeIndicator != NullDefault.StringDefault)
                    {
                        dynamicGUI.SetParent("gaLineItemTabInformation");
                        result += CreateDynamicTemplate(dynamicGUI, 500, "ServiceBase", typeIndicator);
                    }

                    if (serviceOption != NullDefault.StringDefault)
                    {
                        dynamicGUI.SetParent("gaLineItemTabInformation");
                        result += CreateDynamicTemplate(dynamicGUI, 500, "ReadingBase", serviceOption);
                    }

                    // The fixed-charge-in-advance row is a label whose leading &nbsp; entities
                    // render as spaces only because SetInnerHtml is set on it.
                    if (currentLineItem.AccountService.ServiceOptions.IsFixedChargeInAdvance)
                    {
                        dynamicGUI.SetParent("gaLineItemTabInformation");
                        dynamicGUI.AddTextTemplateAndLabel("ttFCIABase", "lblFCIABase", "&nbsp;&nbsp; Fixed Charge in Advance", 200, DynamicGUI.ControlIndentation.Child);
                        Label lblFCIABase = FindControl("lblFCIABase") as Label;
                        lblFCIABase.SetInnerHtml = true;
                    }

                    if (CurrentUser.HasLicense("Utility Billing"))
                    {
                        // quanities generated through OCR.
                        if (quantityValue != NullDefault.StringDefault)
                        {
                            dynamicGUI.SetParent("gaLineItemTabInformation");
                            result += CreateDynamicTemplate(dynamicGUI, 500, "Quantity", quantityValue);
                        }
                    }

                    if (penaltyIndicator != NullDefault.StringDefault)
                    {
                        dynamicGUI.SetParent("gaLineItemTabInformation");
                        result += CreateDynamicTemplate(dynamicGUI, 500, "PenaltyExempt", penaltyIndicator);
                    }

                    if (strFeeAppliedDate != NullDefault.StringDefault)
                    {
                        dynamicGUI.SetParent("gaLineItemTabInformation");
                        result += CreateDynamicTemplate(dynamicGUI, 500, "AppliedOn", "Applied On " + strFeeAppliedDate);
                    }

                    if (CurrentUser.HasLicense("Utility Billing") && doubleFeeQuantity != NullDefault.DoubleDefault)
                    {
                        dynamicGUI.SetParent("gaLineItemTabInformation");
                        result += CreateDynamicTemplate(dynamicGUI, 500, "Qty", "Quantity " + doubleFeeQuantity);
                    }
                }

                // Show Linkage of Line Item (Other side of Applies To)
                if ((lineItemType.Equals("OneoffChargeType")) || (lineItemType.Equals("NSFType")))
                {
                    // One-off and NSF grids are skipped for deposit and security items. The grid
                    // areas hang off m_SWAP_LINEITEMGroupArea rather than the INFORMATION area and
                    // are added whatever the earlier result.
                    if (currentLineItem.LineItemSetup.TypeIndicator != LineItemSetupTypeIndicator.DepositItem && currentLineItem.LineItemSetup.TypeIndicator != LineItemSetupTypeIndicator.SecurityItem)
                    {
                        dynamicGUI.SetParent(m_SWAP_LINEITEMGroupArea);
                        result += CreateDynamicGroupArea(dynamicGUI, "gaLineItemOneoffChargeGrid", "", "");

                        dynamicGUI.SetParent("gaLineItemOneoffChargeGrid");
                        UserControlContainer uccForOneoffCharge = new UserControlContainer();
                        uccForOneoffCharge.ID = "uccForOneoffCharge";
                        uccForOneoffCharge.ResizesToContent = true;
                        uccForOneoffCharge.FollowsBottomEdge = false;
                        uccForOneoffCharge.FollowsRightEdge = false;
                        uccForOneoffCharge.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);
                        // UserControlContainer control cannot be added to dynamic view automatically.
                        result += dynamicGUI.AddUserContrlContainer(uccForOneoffCharge);
                        result += SwapView(GetDecoratedName("uccForOneoffCharge"), PagePath + "/LineItemInfoviewerOneoffChargeGridSwap.ascx");
                        // The grid is found by the ID it has inside the swapped control and is
                        // then renamed. Any later lookup must use "grdLineitemOneoffCharge", not
                        // "grdOneoffCharge".
                        Grid grdOneoff = FindControl("grdOneoffCharge") as Grid;
                        if (grdOneoff != null)
                        {
                            grdOneoff.ID = "grdLineitemOneoffCharge";

                            // The same one-off grid control serves NSF items. Only its title
                            // changes to "NSFS".
                            if (lineItemType.Equals("NSFType"))
                                grdOneoff.Title = "NSFS";
                        }
                        else
                        {
                            result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "One-off grid not Found  in RenderLineItemInformationSection().");
                        }
                    }
                }

                // The deposit grid is shown for DepositType only when the setup's type indicator
                // is not Deposit.
                if (lineItemType.Equals("DepositType") && currentLineItem.LineItemSetup.TypeIndicator != LineItemSetupTypeIndicator.Deposit)
                {
                    dynamicGUI.SetParent(m_SWAP_LINEITEMGroupArea);
                    result += CreateDynamicGroupArea(dynamicGUI, "gaLineItemDepositGrid", "", "");

                    dynamicGUI.SetParent("gaLineItemDepositGrid");
                    UserControlContainer uccForDepositType = new UserControlContainer();
                    uccForDepositType.ID = "uccForDepositType";
                    uccForDepositType.ResizesToContent = true;
                    uccForDepositType.FollowsBottomEdge = false;
                    uccForDepositType.FollowsRightEdge = false;
                    uccForDepositType.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);
                    // UserControlContainer control cannot be added to dynamic view automatically.
                    result += dynamicGUI.AddUserContrlContainer(uccForDepositType);
                    result += SwapView(GetDecoratedName("uccForDepositType"), PagePath + "/LineItemInfoviewerDepositChargeGridSwap.ascx");
                    Grid grdDeposit = FindControl("grdDepositCharge") as Grid;
                    if (grdDeposit != null)
                    {
                        grdDeposit.ID = "grdLineitemDepositCharge";
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Deposit Charge grid not Found  in RenderLineItemInformationSection().");
                    }
                }


                // The surcharge grid appears when the setup's one-off option is Surcharge,
                // whatever lineItemType was passed. It is renamed after the swap like the other
                // grids.
                if (surchargeIndicator != NullDefault.StringDefault)
                {
                    dynamicGUI.SetParent(m_SWAP_LINEITEMGroupArea);
                    result += CreateDynamicGroupArea(dynamicGUI, "gaLineItemSurchargeGrid", "", "");

                    dynamicGUI.SetParent("gaLineItemSurchargeGrid");
                    UserControlContainer uccForSurcharge = new UserControlContainer();
                    uccForSurcharge.ID = "uccForSurcharge";
                    uccForSurcharge.ResizesToContent = true;
                    uccForSurcharge.FollowsBottomEdge = false;
                    uccForSurcharge.FollowsRightEdge = false;
                    uccForSurcharge.Width = Unit.Pixel(m_HEIGHT_LINEITEM_INFOVIEWERPage);
                    // UserControlContainer control cannot be added to dynamic view automatically.
                    result += dynamicGUI.AddUserContrlContainer(uccForSurcharge);
                    result += SwapView(GetDecoratedName("uccForSurcharge"), PagePath + "/LineItemInfoviewerSurchargeGridSwap.ascx");

                    Grid grdSurcharge = FindControl("grdSurcharge") as Grid;
                    if (grdSurcharge != null)
                    {
                        grdSurcharge.ID = "grdLineitemSurcharge";
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, "Group Area not Found  in RenderLineItemInformationSection().");
                    }
                }

                // Penalty and refund details are appended after any grids, so they render below
                // them.
                if (lineItemType.Equals("PenaltyType"))
                {
                    result += RenderLineItemPenaltyDetails(dynamicGUI);
                }

                if (lineItemType.Equals("RefundType"))
                {
                    result += RenderLineItemRefundDetails(dynamicGUI);
                }
            }

            // The result combines every step above. A failing step does not stop the grid, penalty
            // and refund steps that follow the information rows.
            return result;
        }
        #endregion Private methods

    }
}
