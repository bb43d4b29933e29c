/*
 * Renders the info viewer for one billing line item and carries out its adjust-to-zero action.
 * RenderPage takes the "LineItem" component from CompList and loads it. It then records in state
 * whether any of its rates comes from the meter-size node source, and renders either just the FYI
 * section or the full information section with its action links. Last, it swaps in the tab control
 * that matches the line item's setup type. Results are accumulated with +=, and the tab section is
 * rendered only while the accumulated result is still successful.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.Rules.RuleAudit;
using Welririx.UI.Web.Color;
using Welririx.UI.Web.CommonApplet;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.FormUtility;
using Welririx.Configuration;
using Welririx.Configuration.Definition;
using Welririx.Configuration.Parameter;
using Welririx.HipLink;
using Welririx.UI.Web.Localization;
using Welririx.UI.Web.Utility;

namespace Welririx.Billing
{
    /// <summary>
    /// Summary description for ManageLineItemInfoviewerApplet.
    /// </summary>
    public partial class ManageLineItemInfoviewerApplet: InfoViewerApplet
    {
        #region Applet Methods
        /// <summary>
        /// Picks the tab user control for the line item's setup type and saves the matching
        /// LineItemSetUpType under _SVLINEITEMTYPE for later use. The "DecoratorTabpane" state
        /// value is converted with ToString() without a null check, so it must already be set
        /// before this runs.
        /// </summary>
        private Result RenderTabSection(ILineItem lineItem)
        {
            Result res = Result.Success;

            //[#98010] - DecoratorTabpane parameter use to identify if the applet has been decorated or not
            string strDecorationName = this.GetStateValue("DecoratorTabpane").ToString();

            switch (lineItem.LineItemSetup.TypeIndicator)
            {
                case LineItemSetupTypeIndicator.AccountCharge:
                    this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.LineItemType);
                    // An account charge whose condition and value formulas are both empty and
                    // which is not service based gets the rate-table summary control. Its view
                    // name is prefixed with the decoration name. Every other account charge falls
                    // back to the generic tab control under the plain name.
                    if (lineItem.LineItemSetup.ConditionFormula.SourceCode.Equals(NullDefault.StringDefault) &&
                        lineItem.LineItemSetup.ValueFormula.SourceCode.Equals(NullDefault.StringDefault) && lineItem.LineItemSetup.ServiceBasedTypeIndicator != LineItemSetupSrvBasedOption.SrvBasedLineItem)
                        res += SwapView(strDecorationName + m_TAB_UccControl, PagePath + "/LineItemInfoviewerSummary_LineItem_RateTableTabControl.ascx");
                    else
                        res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerTabControl.ascx");
                    break;
                case LineItemSetupTypeIndicator.OneOff:
                    this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.OneoffChargeType);
                    res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerTabControl.ascx");
                    // Only one-off charges go through rate-tab hiding here, and the tab is hidden
                    // only when the line item has no rates.
                    HideRateTableTab(lineItem);
                    break;
                case LineItemSetupTypeIndicator.DepositCharge:
                    this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.DepositType);
                    res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerTabControl.ascx");
                    break;
                case LineItemSetupTypeIndicator.DepositAdjustment:
                    // The designation is trimmed and upper-cased before comparison, so " dr" also
                    // selects the debit variant. Any other value, including an empty one, selects
                    // the credit variant.
                    if (Converter.CastToString(lineItem.LineItemSetup.Designation).ToUpper().Trim().Equals("DR"))
                    {
                        this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.DebitDepositAdjustmentType);
                        res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerSummary_LineItemTabControl.ascx");
                    }
                    else
                    {
                        this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.CreditDepositAdjustmentType);
                        res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerSummaryTabControl.ascx");
                    }
                    break;
                case LineItemSetupTypeIndicator.Adjustment:
                    // Same debit/credit split as for deposit adjustments, but it stores the plain
                    // adjustment types.
                    if (Converter.CastToString(lineItem.LineItemSetup.Designation).ToUpper().Trim().Equals("DR"))
                    {
                        this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.DebitAdjustmentType);
                        res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerSummary_LineItemTabControl.ascx");
                    }
                    else
                    {
                        this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.CreditAdjustmentType);
                        res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerSummaryTabControl.ascx");
                    }
                    break;
                case LineItemSetupTypeIndicator.UnappliedFund:
                    // Unapplied funds reuse the deposit line-item type while showing the summary
                    // line-item control.
                    this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.DepositType);
                    res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerSummary_LineItemTabControl.ascx");
                    break;
                // Both payment-arrangement kinds are stored as one-off charges and share one
                // summary control.
                case LineItemSetupTypeIndicator.PaymentArrangementCharge:
                case LineItemSetupTypeIndicator.PaymentArrangementInterest:
                     this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.OneoffChargeType);
                    res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerSummary_LineItemTabControl.ascx");
                   break;
                case LineItemSetupTypeIndicator.Penalizer:
                     this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.PenaltyType);
                    res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerSummary_LineItem_PenaltyTableTabControl.ascx");
                    break;
                case LineItemSetupTypeIndicator.Payment:
                   this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.PaymentType);
                    res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerSummaryTabControl.ascx");
                    break;
                case LineItemSetupTypeIndicator.Reversal:
                     this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.ReversalType);
                    res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerSummaryTabControl.ascx");
                  break;
                 case LineItemSetupTypeIndicator.NSF:
                    this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.NSFType);
                     res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerTabControl.ascx");
                    break;
                case LineItemSetupTypeIndicator.Refund:
                    this.SaveStateValue(_SVLINEITEMTYPE, LineItemSetUpType.RefundType);
                    res += SwapView(m_TAB_UccControl, PagePath + "/LineItemInfoviewerSummary_LineItem_RefundTabControl.ascx");
                   break;
             
            }

            // A setup type not listed in the switch leaves the result as Success, swaps no view
            // and saves no line-item type.
            return res;
        }

        /// <summary>
        /// Hides the rate table tab only when the line item has no rates. Outside a view page the
        /// hide command is added at once. Inside one it is deferred to the tab pane's PreRender.
        /// FindControl must find the tab pane there, or attaching the handler fails.
        /// </summary>
        private void HideRateTableTab(ILineItem p_objLineItem)
        {
            if (p_objLineItem.LineItemRates.Count == 0)
            {
                if(!InViewPage)
                    HideRateTabCmd();
                else
                {
                    TabPane tabControl =
                        FindControl<TabPane>("tpLineItemInfoviewerTabcontrol");

                    // The anonymous handler runs HideRateTabCmd each time the tab pane raises
                    // PreRender, so the command is added during that control's pre-render stage
                    // rather than now.
                    tabControl.PreRender +=
                        delegate(object sender, EventArgs e)
                        {
                            HideRateTabCmd();
                        };
                }
            }
        }

        //[#98010]. Commmon code for code for hide rate table tab.
        public void HideRateTabCmd()
        {
            // The prefix is everything in the decorated name before the base tab pane id. For
            // example, "x_tpLineItemInfoviewerTabcontrol" gives "x_". If the decorated name lacked
            // the base id, IndexOf would return -1 and Substring would throw.
            string decoratedTabPaneName = GetDecoratedName("tpLineItemInfoviewerTabcontrol");
            string decorateString = NullDefault.StringDefault;
            if (this.GetStateValue("DecoratorTabpane") != null)
                decorateString = (string)this.GetStateValue("DecoratorTabpane");
            string tabPanePrefix = decoratedTabPaneName.Substring(0, decoratedTabPaneName.IndexOf("tpLineItemInfoviewerTabcontrol")); 

            // The tab pane id combines the "DecoratorTabpane" state value (empty when unset) with
            // the decorated name, and the tab id combines the prefix with the rate table tab name.
            // Passing false asks the command to hide the tab.
            CmdShowTab cmdHideRateTableTab = new CmdShowTab(decorateString + GetDecoratedName("tpLineItemInfoviewerTabcontrol"), tabPanePrefix + m_RATETABLE_Tab, false);
            Page.AddCommand(cmdHideRateTableTab);
        }
        /// <summary>
        /// Renders the FYI section, then fills the "gaLineItemInformation" group area with service
        /// and type details for account charges, plus one clickable label per permitted action.
        /// Each action needs both the flags below and the current user's access right.
        /// </summary>
        private Result RenderCommonLineItemInformationSection(ILineItem lineItem)
        {
            Result res = Result.Success;
            // Every action is withheld when the account is closed or pending termination approval,
            // or when the bill is unposted or reversed.
            bool hideLI = (lineItem.Bill.Account.Status == AccountStatus.Closed || lineItem.Bill.Account.Status == AccountStatus.TerminationPendingApproval || !lineItem.Bill.IsPosted || lineItem.Bill.IsReversed);
            // This flag is true for deposit charges, deposit adjustments and
            // adjustments. When it is true, the adjust and adjust-to-zero actions are withheld.
            bool isDepositOrAdjustment = lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.DepositCharge ||
                                        lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.DepositAdjustment ||
                                        lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.Adjustment;

            bool isProjectPenaltyVisible = !hideLI && CurrentUser.HasAccess(accid_ProjectPenalty);
            bool isPenalizeVisible = !hideLI && CurrentUser.HasAccess(accid_PenaltyAssessment) && CanPenalize(lineItem);
            bool isWaivePenaltyVisible = !hideLI && CurrentUser.HasAccess(accid_WaivePenalty);
            bool isAdjustLineItemVisible = !hideLI && !isDepositOrAdjustment && CurrentUser.HasAccess(accid_AdjustLineItem);
            bool isAdjustToZeroVisible = !hideLI && !isDepositOrAdjustment && CurrentUser.HasAccess(accid_AdjustToZero);
            // The show-dispute flag is computed before the dispute flag because the Dispute action is
            // offered only when the existing-dispute view is not shown, so at most one of the two
            // appears.
            bool isShowDisputeVisible = !hideLI && lineItem.PendingType == LineItemPendingStatus.Disputed && CurrentUser.HasAccess(accid_ShowDispute);
            // Because isShowDisputeVisible is evaluated first, a disputed line item shows the
            // existing dispute instead of the Dispute action. When the pending type is not
            // Disputed, or the user lacks show-dispute access, the Dispute link is offered
            // instead.
            bool isDisputeVisible = !hideLI && !isShowDisputeVisible && CurrentUser.HasAccess(accid_Dispute);

            res += RenderCommonLineItemFYIInformationSection(lineItem);
            // If the FYI section fails, no information labels or action links are added.
            if (res.IsSuccess)
            {
                GroupArea liGroupArea = FindControl("gaLineItemInformation") as GroupArea;
                DynamicGUI dgui = new DynamicGUI(liGroupArea);
                dgui.SetParent("gaLineItemInformation");
                if (lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.AccountCharge)
                {
                    string strService = NullDefault.StringDefault;

                    // The service text is filled only when the account service key is above 1.
                    // Otherwise the label shows "Service:" with an empty value.
                    if (lineItem.AccountService.AccountServiceKey > 1)
                    {
                        string district = (lineItem.AccountService.ServiceOptions.ServiceDistrict.Code != " ") ? lineItem.AccountService.ServiceOptions.ServiceDistrict.Code : " ";
                        string servClass = (lineItem.AccountService.ServiceOptions.Class.Code != " ") ? lineItem.AccountService.ServiceOptions.Class.Code : " ";
                        
                        strService = lineItem.AccountService.ServiceOptions.ServiceDefinition.Service + " " + district + " " + servClass;
                    }
                    res += AddLineItemTextTemplate(dgui, "ttService", "lblService", "<B>Service:&nbsp;</B>" + strService, "gaLineItemInformation", "Service Information");

                    // Type and group rows are added only when their trimmed code differs from the
                    // default string.
                    if (lineItem.LineItemSetup.LineItemType.Code.Trim() != NullDefault.StringDefault)
                        res += AddLineItemTextTemplate(dgui, "ttLineItemType", "lblLineItemType", "<B>Line Item Type:&nbsp;</B>" + lineItem.LineItemSetup.LineItemType.Code, "gaLineItemInformation", "Line Item Type Information");

                    if (lineItem.LineItemSetup.LineItemGroup.Code.Trim() != NullDefault.StringDefault)
                        res += AddLineItemTextTemplate(dgui, "ttLineItemGroup", "lblLineItemGroup", "<B>Line Item Group:&nbsp;</B>" + lineItem.LineItemSetup.LineItemGroup.Code, "gaLineItemInformation", "Line Item Group Information");
                }

                // labelPosition places the action labels one after another. For example, if only
                // adjust-to-zero and waive penalty are visible, they get positions 0 and 1, with
                // no gap for the hidden ones.
                int labelPosition = 0;
                if (isAdjustLineItemVisible)
                {
                    dgui.AddLabel("lblAdjustLineItem", "Adjust Line Item", true, "Adjust the charge amount of this line item.", "OnClickAdjustLineItem", true, 100, 3, labelPosition);
                    ++labelPosition;
                }

                if (isAdjustToZeroVisible)
                {
                    dgui.AddLabel("lblAdjustLineItemToZero", "Adjust Balance to Zero", true, "Adjust the remaining balance of this line item to zero.", "OnClickAdjustLineItemToZero", true, 230, 3, labelPosition);
                    ++labelPosition;
                }
                if (isProjectPenaltyVisible)
                {
                    dgui.AddLabel("lblProjectLineItem", "Project Penalty", true, "Run an estimated One-Off Penalty run for this Line Item for any given date.", "OnClickProjectLineItemPenalty", true, 130, 3, labelPosition);
                    ++labelPosition;
                }
                if (isPenalizeVisible)
                {
                    dgui.AddLabel("lblPenalizeLineItem", "Penalize Line Item", true, "Run a One-Off Penalty run for this Line Item.", "OnClickPenalizeLineItem", true, 130, 3, labelPosition);
                    ++labelPosition;
                }
                if (isWaivePenaltyVisible)
                {
                    dgui.AddLabel("lblWaivePenalty", "Waive Penalty", true, "Run a Waive Penalty run for this Line Item.", "OnClickWaivePenalty", true, 130, 3, labelPosition);
                    ++labelPosition;
                }

                if (isDisputeVisible)
                {
                    dgui.AddLabel("lblDispute", m_DISPUTE, true, "Dispute this Line Item.", "OnClickDispute", true, 100, 3, labelPosition);
                    ++labelPosition;
                }
                else if (isShowDisputeVisible)
                {
                    // The dispute component registered under the m_DISPUTE id is loaded for this
                    // line item. Its details are rendered only if it exists and its key is above
                    // 1.
                    IDispute disputeLineItem = CompList.GetByID(m_DISPUTE) as IDispute;

                    res += LoadDisputedLineItem(lineItem, disputeLineItem);

                    if (disputeLineItem != null && disputeLineItem.DisputeKey > 1)
                    {
                        dgui.SetParent("gaLineItemInformation");
                        // The five placeholders in the text template are filled by what
                        // RenderDisputedInfo adds once the parent is switched to "ttDisputed".
                        res += dgui.AddTextTemplate("ttDisputed", "{0}{1}{2}{3}{4}", 500, true);

                        if (res.IsSuccess)
                        {
                            dgui.SetParent("ttDisputed");
                            res += RenderDisputedInfo(dgui, disputeLineItem);
                        }
                    }
                }
            }
            
            return res;
        }

        /// <summary>
        /// A line item can be penalized only if all of these hold. Its setup has a penalty code,
        /// and it is not already fully penalized. Its penalty date has passed and its bill's
        /// delinquent date is not in the future. It has no pending status, and principal plus
        /// principal adjustment is positive. For example, principal 100 with adjustment -100 gives
        /// 0, so it returns false.
        /// </summary>
        private bool CanPenalize(ILineItem lineitem)
        {
            return lineitem.LineItemSetup.PenaltyCode.Code.Trim() != NullDefault.StringDefault &&
                    !lineitem.IsFullyPenalized && lineitem.PenaltyDate < DateTime.Now && lineitem.Bill.DelinquentDate <= DateTime.Now &&
                    lineitem.PendingType == LineItemPendingStatus.None && lineitem.Principal + lineitem.PRAdjustment > 0;
        }

        private bool CanWaivePenalty(ILineItem lineitem)
        {
            return lineitem.Penalty + lineitem.PRAdjustment > 0;
        }

        /// <summary>
        /// Drives the whole render. It loads the line item for the summary tab, sets the meter-size
        /// flag, renders the information section that fits the type and then the tab section. A
        /// missing component or a failed load adds a critical result and stops before the tab
        /// section.
        /// </summary>
        private Result RenderPage()
        {
            Result result = Result.Success;

            ILineItem lineItem = CompList.GetByID("LineItem") as ILineItem;

            if (lineItem != null)
            {
                result += LoadLineItem(lineItem, m_TABSUMMARYPAGE);

                if(result.IsSuccess)
                {
                    // The flag is reset to false on every render, so a value left from an earlier
                    // line item cannot linger. It becomes true as soon as one rate's rate-table
                    // node source equals m_METERSIZENODESOURCE.
                    SaveStateValue(m_SVMETERSIZEBASED, false);

                    if(lineItem.LineItemRates.Count > NullDefault.IntDefault)
                    {
                       var rateItem =  lineItem.LineItemRates.Cast<ILineItemRate>().FirstOrDefault(x => x.CalculationDetail.RateTableDetail.NodeSource == m_METERSIZENODESOURCE);
                       if (rateItem != null)
                       {
                           SaveStateValue(m_SVMETERSIZEBASED, true);
                       }
                    }

                    // Penalizer, refund, payment and late-charge one-off items get only the FYI
                    // section, so they show no action links. All other types get the full section,
                    // which renders the FYI part itself.
                    if ((lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.Penalizer) ||
                    (lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.Refund) ||
                        (lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.Payment) ||
                        (lineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.OneOff && lineItem.LineItemSetup.OneOffTypeIndicator == LineItemSetupOneOffOption.LateChargeLineItem))
                    {
                        result += RenderCommonLineItemFYIInformationSection(lineItem);
                    }
                
                    else
                    {
                        result += RenderCommonLineItemInformationSection(lineItem);
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Critical,
                                            "Null Line Item Object in complist in initialLoad()");
                }
                // The tab section needs the state saved above and a successful load, so it runs
                // only while the result is still successful.
                if (result.IsSuccess)
                {
                   result += RenderTabSection(lineItem);    
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Critical,
                                        "Null Line Item Object in complist in initialLoad()");
            }
            
             return result;
        }

        /// <summary>
        /// Fills calculated read-only fields for the selected tab. The summary tab shows
        /// adjustments and payments summed across principal and penalty. The "LineItem" tab shows
        /// totals and outstanding amounts. Any other tab name sets nothing and returns Success.
        /// </summary>
        private Result SetUnboundControlValue(ILineItem p_objLineItem, string p_strSelectedTab)
        {
            Result res = Result.Success;

            if (p_strSelectedTab.Equals(m_TABSUMMARYPAGE))
            {
                decimal adjustments = p_objLineItem.PRAdjustment + p_objLineItem.PEAdjustment;
                SetControlValueContaining(GetDecoratedName("ebAdjustments"), Converter.CastToString(adjustments));

                decimal payments = p_objLineItem.PRPayment + p_objLineItem.PEPayment;
                SetControlValueContaining(GetDecoratedName("ebPayments"), Converter.CastToString(payments));

            }
            else if (p_strSelectedTab.Equals("LineItem"))
            {

                // Outstanding deposit is the plain sum of deposit, its adjustments and its
                // payments. The shown deposit is capped at the account's unpaid deposit demand,
                // and any excess is moved into the deposit adjustment as a negative amount. For
                // example, 50 outstanding against a demand of 30 shows 30 and adds -20 to the
                // adjustment.
                decimal depositOutstanding = p_objLineItem.DepositAdjustment + p_objLineItem.DepositPayment + p_objLineItem.Deposit;
                decimal UnpaidDepositDemand = p_objLineItem.Bill.Account.UnpaidDepositDemand;
                decimal finalDeposit = (depositOutstanding < UnpaidDepositDemand) ? depositOutstanding : UnpaidDepositDemand;
                decimal depositAdj = p_objLineItem.DepositAdjustment;
                if (depositOutstanding > UnpaidDepositDemand)
                {
                    depositAdj += (depositOutstanding - UnpaidDepositDemand) * -1;
                }

                SetControlValueContaining(GetDecoratedName("ebDepositAdjustment"), Converter.CastToString(depositAdj));

                // Total is the original amount before any adjustment or payment: principal,
                // penalty and deposit.
                decimal total = p_objLineItem.Principal + p_objLineItem.Penalty + p_objLineItem.Deposit;
                SetControlValueContaining(GetDecoratedName("ebTotal"), Converter.CastToString(total));

                decimal adjustments = p_objLineItem.PRAdjustment + p_objLineItem.PEAdjustment + depositAdj;
                SetControlValueContaining(GetDecoratedName("ebTotalAdjustment"), Converter.CastToString(adjustments));

                decimal payments = p_objLineItem.PRPayment + p_objLineItem.PEPayment + p_objLineItem.DepositPayment;
                SetControlValueContaining(GetDecoratedName("ebTotalPaid"), Converter.CastToString(payments));

                //Total Waived Amount should not contain Rebated amounts.
                SetControlValueContaining(GetDecoratedName("ebPenaltyRebated"), Converter.CastToString(0.0));
                // Penalty and deposit rebates are always shown as zero, and only principal rebates
                // feed the total rebated field.
                SetControlValueContaining(GetDecoratedName("ebDepositRebated"), Converter.CastToString(0.0));
                SetControlValueContaining(GetDecoratedName("ebTotalRebated"), Converter.CastToString(p_objLineItem.PRRebates));

                // Each outstanding figure is a plain sum of the original amount and its movements,
                // so payments, adjustments and rebates lower it only when they are stored with a
                // negative sign. For example, 100 + (-10) + (-40) + 0 gives 50.
                decimal principalOutstanding = p_objLineItem.Principal + p_objLineItem.PRAdjustment + p_objLineItem.PRPayment + p_objLineItem.PRRebates;
                SetControlValueContaining(GetDecoratedName("ebPrincipalOutstanding"), Converter.CastToString(principalOutstanding));

                decimal penaltyOutstanding = p_objLineItem.Penalty + p_objLineItem.PEAdjustment + p_objLineItem.PEPayment;
                SetControlValueContaining(GetDecoratedName("ebPenaltyOutstanding"), Converter.CastToString(penaltyOutstanding));

                SetControlValueContaining(GetDecoratedName("ebDepositOutstanding"), Converter.CastToString(finalDeposit));

                // The total outstanding uses the capped deposit, so it agrees with the deposit
                // outstanding field shown above.
                decimal totalOutstanding = penaltyOutstanding + principalOutstanding + finalDeposit;

                SetControlValueContaining(GetDecoratedName("ebTotalOutstanding"), Converter.CastToString(totalOutstanding));
            }
            return res;
        }

        /// <summary>
        /// Reports through the out parameter whether any dispute exists for the given line item
        /// key. It stays at the bool default unless the load succeeds and returns at least one row.
        /// A component that cannot be created adds a critical result instead.
        /// </summary>
        private Result CheckForLineItemDispute(long p_iLineItemKey, out bool p_bIsDisputed)
        {
            Result res = Result.Success;
            p_bIsDisputed = NullDefault.BoolDefault;

            IDisputeCollection objDispute = NewComponent(m_DISPUTESMoniker, CurrentUser) as IDisputeCollection;
            if (objDispute != null)
            {
                res += objDispute.LoadDisputedLineItem(p_iLineItemKey);

                if (res.IsSuccess && objDispute.Count > 0)
                {
                    p_bIsDisputed = true;
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Critical, "NULL Dispute object in CheckForLineItemDispute().");
            }

            return res;
        }

        /// <summary>
        /// Zeroes the balance of the line item in CompList. Payments, penalizers and refunds are
        /// refused with the "InvalidLineItem" message. A missing item, or one whose key is 1 or
        /// less, adds a critical result.
        /// </summary>
        private Result AdjustLineItemToZero()
        {
            Result res = Result.Success;
            ILineItem lineItem = CompList.GetByID("LineItem") as ILineItem;

            if (lineItem != null && lineItem.LineItemKey > 1)
            {
                LineItemSetupTypeIndicator typeIndicator = lineItem.LineItemSetup.TypeIndicator;
                if (!typeIndicator.Equals(LineItemSetupTypeIndicator.Payment) && !typeIndicator.Equals(LineItemSetupTypeIndicator.Penalizer)
                    && !typeIndicator.Equals(LineItemSetupTypeIndicator.Refund))
               {
                   // The success message appears only after AdjustToZero reports success, so a
                   // failed adjustment shows no confirmation.
                   res += lineItem.AdjustToZero();

                    if (res.IsSuccess)
                    {
                        res += DisplayMessage("SuccessfullyAdjusted", NullDefault.StringDefault);
                    }
                }
                else
                   res += DisplayMessage("InvalidLineItem",NullDefault.StringDefault);
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Critical, "NULL LineItem object in AdjustLineItemZero().");
            }

            return res;
        }

        /// <summary>
        /// Looks up a localized message by ID. With an empty control ID it shows an information
        /// box. Otherwise it sets the text as a validation message on the decorated control. A
        /// failed display or lookup adds a critical result.
        /// </summary>
        private Result DisplayMessage(string p_strMsgID, string p_strControlID)
        {
            Result res = Result.Success;

            // The string passed by ref starts as the message ID itself, not empty as in the other
            // message helpers.
            String strMessage = p_strMsgID;

            res += ServerApplication.Strings.LoadLocalString(ref strMessage, this, p_strMsgID);

            if (res.IsSuccess)
            {
                if (p_strControlID.Equals(NullDefault.StringDefault))
                {
                    res += OpenMessageBox(strMessage, CmdShowMessageBox.MessageBoxType.Information);
                }
                else
                {
                    res += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(p_strControlID), strMessage));
                }

                if (!res.IsSuccess)
                {
                    res += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, "Display Message failed in DisplayMessage().");
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, "Unable to read resource file in DisplayMessage().");

            }

            return res;

        }

        /// <summary>
        /// Shows a localized Yes/No box whose answer is handled by OnConfirmAdjustLineItemZero,
        /// with No as the default button. A failed lookup returns its result and shows nothing.
        /// </summary>
        private Result DisplayMessage(string p_strMessageID)
        {
            Result res = Result.Success;
            String strMessage = NullDefault.StringDefault;

            res += ServerApplication.Strings.LoadLocalString(ref strMessage, this, p_strMessageID);

            if (res.IsSuccess)
            {
                res += OpenMessageBox(strMessage, CmdShowMessageBox.MessageBoxType.YesNo, OnConfirmAdjustLineItemZero, CmdShowMessageBox.MessageBoxButton.No);
            }

            return res;
        }



        /// <summary>
        /// Shows a localized information box with only an OK button and no callback. If the lookup
        /// fails, no box is shown.
        /// </summary>
        private Result DisplayWarningMessage(string p_strMessageID)
        {
            Result res = Result.Success;
            String strMessage = NullDefault.StringDefault;

            res += ServerApplication.Strings.LoadLocalString(ref strMessage, this, p_strMessageID);

            if (res.IsSuccess)
            {
                res += OpenMessageBox(strMessage, CmdShowMessageBox.MessageBoxType.Information, null, CmdShowMessageBox.MessageBoxButton.OK);
            }

            return res;
        }
        #endregion
    }

    
}
