/*
 * Drives a pop-up viewer window for a single billing line item, with tabs for summary, line item,
 * calculation, rate table and transactions. InitView checks the user's access, prepares the
 * viewer, stores the chosen key in state and opens the page window. SetDefaultValues registers
 * empty business components in CompList under the collection-name constants. The initial loads,
 * the Next/Previous callbacks and the adjustment callbacks then re-render the page from that
 * stored state. Each tab handler first fills the tab's container control and then, for most tabs,
 * swaps in a group area and renders it. CleanUpStateSettings removes the state keys again.
 */
using System;
using System.Data.Sql;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Billing;
using Welririx.Billing.BusObj.Source;
using Welririx.Resources.RateTable;
using Welririx.Core.Data;
using Welririx.Core.Util;
using Welririx.Billing.App.Capp;

namespace Welririx.Billing
{
    /// <summary>
    /// Summary description for ManageLineItemInfoviewerApplet
    /// </summary>
    public partial class ManageLineItemInfoviewerApplet : InfoViewerApplet
    {
        #region "Constants"

        #region Messages

        #endregion

        #region Events

        #endregion

        #region "Table Names"

        #endregion

        #region "Collection Names"
        /// <summary>
        /// Names under which components are stored in and fetched from CompList; SetDefaultValues
        /// adds under these and OnClickAdjustLineItem reads back m_LINEITEM, so both sides must use
        /// the same string.
        /// </summary>
        private const string m_LINEITEM = "LineItem";
        private const string m_LINEITEMS = "LineItemCollection";
        private const string m_REFERENCEDACCOUNTTRANSACTIONS = "ReferencedAccountTransactionCollection";
        private const string m_PAYMENTS = "PaymentCollection";
        private const string m_ACCOUNTACTIVITY = "AccountActivity";
        private const string m_LINEITEMRATES = "LineItemRateCollection";
        private const string m_ADJUSTMENTS = "AdjustmentCollection";//Line Item related
        private const string m_ONEOFFCHARGES = "OneoffChargeCollection";
        private const string _ONEOFFCHARGE = "OneoffCharge";
        private const string m_DEPOSITCHARGES = "DepositChargeCollection";
        private const string m_DEPOSITADJUSTMENTS = "DepositAdjustmentCollection";
        private const string m_PAYMENT = "Payment";
        private const string m_DISPUTE = "Dispute";
        private const string m_METERSIZENODESOURCE = "WaterMeter.Size";

        #endregion

        #region "Monikers"

       
        //used in Transaction Tab
        private const string m_PAYMENTMoniker = "Welririx.Billing.Payment";
        /// <summary>
        /// Component monikers handed to NewComponent or ServerApplication.NewComponent to create
        /// business objects and collections for the current user.
        /// </summary>
        private const string m_MANAGEDISPUTEAPPLETMoniker = "Welririx.Billing.ManageDisputeApplet";
        private const string m_DISPUTEINFOVIEWERAPPLETMoniker = "Welririx.Billing.DisputeInfoViewerApplet";
        private const string m_DISPUTEMoniker = "Welririx.Billing.Dispute";
        private const string m_DISPUTESMoniker = "Welririx.Billing.DisputeCollection";
        private const string m_EMPLOYEEINFOVIEWERAPPLETMoniker = "Welririx.Resources.EmployeeViewerApplet";
        //used in RateTable Tab
        private const string m_RATETABLEDETAILSMoniker = "Welririx.Resources.RateTable.RateTableDetailCollection";
        //used in Line Item Tab
        private const string m_LINEITEMMoniker = "Welririx.Billing.LineItem";
        private const string m_LINEITEMSMoniker = "Welririx.Billing.LineItemCollection";
        //used in Transaction Tab
        private const string m_ACCOUNTTRANSACTIONSMoniker = "Welririx.Billing.AccountTransactionCollection";
        private const string m_ACCOUNTACTIVITYSMoniker = "Welririx.Billing.AccountActivityCollection";
        private const string m_PAYMENTSMoniker = "Welririx.Billing.PaymentCollection";
        //used in Manage applet
        private const string m_ADJUSTMENTMoniker = "Welririx.Billing.Adjustment";
        private const string m_ADJUSTMENTSMoniker = "Welririx.Billing.AdjustmentCollection";
        private const string m_ONEOFFCHARGESMoniker = "Welririx.Billing.OneoffChargeCollection";
        //Line Item Rate
        private const string m_LINEITEMRATES_Moniker = "Welririx.Billing.LineItemRateCollection";
        private const string m_RATETABLEDETAIL_Moniker = "Welririx.Resources.RateTable.RateTableDetail";

        //One off Projected Penalty
        private const string m_ONEOFFPROJECTED_PENALTY = "Welririx.Billing.PenaltyRunOneOffApplet";
        //WAIVE Penalty
        public const string m_PenaltyRunWaivePenaltyAppletMoniker = "Welririx.Billing.PenaltyRunWaivePenaltyApplet";
        private const string m_DEPOSITCHARGESMoniker = "Welririx.Billing.DepositChargeCollection";
        private const string m_DEPOSITADJUSTMENTSMoniker = "Welririx.Billing.DepositAdjustmentCollection";
        private const string m_LINEITEMPENALTYSMoniker = "Welririx.Billing.LineItemPenaltyCollection";

        #endregion

        #region "Applet Monikers"
        /// <summary>
        /// Child applet monikers passed to CallChildApplet; the rate table detail applet opens from
        /// OnClickRateCode and the adjust applet from OnClickAdjustLineItem.
        /// </summary>
        private const string m_RATETABLEDETAIL_Applet = "Welririx.Resources.RateTable.ManageRateTableDetailApplet";
        private const string m_ADJUSTLINEITEM_Applet = "Welririx.Billing.ManageAdjustLineItemApplet";

        #endregion

        #region Pages

        #region Base Pages
        //Pages for the Line Item Infoviewer Page
        private const string m_LINEITEMINFOVIEWERPage = "ManageLineItemInfoviewer.aspx";
        /// <summary>
        /// Control file names that are always prefixed with PagePath and a slash before being
        /// handed to FillTab or SwapView, e.g. the calculation container becomes PagePath +
        /// "/LineItemInfoviewerCaculationTabUserContainerControlSwap.ascx".
        /// </summary>
        private const string m_LINEITEM_SUMMARYTABInnerContainerControlPage = "LineItemInfoviewerSummaryTabUserContainerControlSwap.ascx";
        private const string m_LINEITEM_SUMMARYTABInnerGroupAreaPage = "LineItemInfoviewerSummaryTabGroupAreaSwap.ascx";
        private const string m_LINEITEM_LINEITEMTABInnerContainerControlPage = "LineItemInfoviewerLineItemTabUserConatinerControlSwap.ascx";
        private const string m_LINEITEM_LINEITEMTABInnerGroupAreaPage = "LineItemInfoviewerLineItemTabGroupAreaSwap.ascx";
        private const string m_LINEITEM_CALCULATIONTABInnerContainerControlPage = "LineItemInfoviewerCaculationTabUserContainerControlSwap.ascx";
        private const string m_LINEITEM_CALCULATIONTABInnerGroupAreaPage = "LineItemInfoviewerCaculationTabGroupAreaSwap.ascx";
        private const string m_LINEITEM_RATETABLETABInnerContainerControlPage = "LineItemInfoviewerRateTableTabUserContainerControlSwap.ascx";
        private const string m_LINEITEM_RATETABLETABInnerGroupAreaPage = "LineItemInfoviewerRateTableTabGroupAreaSwap.ascx";
        private const string m_LINEITEM_TRANSACTIONSTABInnerContainerControlPage = "LineItemInfoviewerTransactionsTabControl.ascx";
        #endregion

        #region Tab Pages
        private const string m_LINEITEM_SUMMARYTABPage = "LineItemInfoviewerSummaryTabControl.ascx";
        private const string m_LINEITEM_TABPAGE = "LineItemInfoviewerTabControl.ascx";
        private const string m_LINEITEM_SUMMARY_RATETABLETABPage = "LineItemInfoviewerSummary_LineItem_RateTableTabControl.ascx";
        private const string m_LINEITEM_SUMMARYLINEITEMTABPage = "LineItemInfoviewerSummary_LineItemTabControl.ascx";
        #endregion

        #region CreditAdjustment  
        private const string m_LINEITEM_SUMMARY_CREDITADJ_INFORMATIONPage = "LineItemInfoviewerSummaryTabCreditAdjustmentInformationSwap.ascx";
        private const string m_LINEITEM_CREDITADJ_GRIDPage = "LineItemInfoviewerLineItemTabCreditAdjustmentGridSwap.ascx";

        #endregion  

        #region Pages for the inner controls and group areas of all the tabs in the Line Item Infoviewer

        private const string m_LINEITEM_PAYMENT_GRIDPage = "LineItemInfoviewerLineItemTabPaymentsGridSwap.ascx";
        private const string m_LINEITEM_RATETABLE_GRIDPage = "LineItemInfoviewerRateTableTabGridSwap.ascx";

        private const string m_LINEITEM_COMMON_INFORMATIONPage = "LineItemInfoviewerCommonGroupAreaSwap.ascx";

        private const string m_LINEITEM_SUMMARY_PAYMENTTYPELINEITEM_GridPage = "LineItemInfoviewerSummaryTabPaymentGridSwap.ascx";
        private const string m_LINEITEM_SUMMARY_INFORMATIONPage = "LineItemInfoviewerSummaryTabInformationSwap.ascx";
        private const string m_LINEITEM_BALANCESPage = "LineItemInfoviewerLineItemTabBalancesSwap.ascx";
        private const string m_LINEITEM_SURCHARGE_GRIDPage  = "LineItemInfoviewerSurchargeGridSwap.ascx";
        private const string m_LINEITEM_ONEOFFCHARGE_GRIDPage = "LineItemInfoviewerOneoffChargeGridSwap.ascx";

        //Deposit information
        private const string m_LINEITEM_SUMMARY_DEPOSIT_INFORMATIONPage = "LineItemInfoviewerSummaryTabDepositInformationSwap.ascx";
        private const string m_LINEITEM_DEPOSITCHARGE_GRIDPage = "LineItemInfoviewerDepositChargeGridSwap.ascx";
        //Refund Tab
        private const string m_LINEITEM_SUMMARY_REFUNDTABPage = "LineItemInfoviewerSummary_LineItem_RefundTabControl.ascx";

        //Penalty Tab
        private const string m_LINEITEM_SUMMARY_PENALTYTABLETABPage = "LineItemInfoviewerSummary_LineItem_PenaltyTableTabControl.ascx";
        private const string m_LINEITEM_PENALTYTABInnerContainerControlPage = "LineItemInfoviewerPenaltyTabUserContainerControlSwap.ascx";
        private const string m_LINEITEM_PENALTYTABInnerGroupAreaPage = "LineItemInfoviewerPenaltyTabGroupAreaSwap.ascx";
        private const string m_LINEITEM_PENALTYSTAGE_GRIDPage = "LineItemInfoviewerPenaltyStageGridSwap.ascx";
        
		#endregion
        #endregion

        #region "Misc Constants"
        /// <summary>
        /// Window size, width 750 and height 700, passed to OpenWindow when InitView opens the
        /// viewer.
        /// </summary>
        private const int m_WIDTH_LINEITEM_INFOVIEWERPage = 750;
        private const int m_HEIGHT_LINEITEM_INFOVIEWERPage = 700;
        #endregion

        #region State Value constants
        /// <summary>
        /// State keys owned by this applet; every one listed here is cleared in
        /// CleanUpStateSettings, so a new key added here also needs a ClearStateValue call there.
        /// </summary>
        private const string m_SVMETERSIZEPROCESSINGMODE = "MeterSizeProcessingMode";
        private const string m_SVMETERSIZEBASED = "MeterSizeBasedLineItem";
        private const string m_SVLINEITEMKEY = "SelectedLineItemKey";
        private const string _SVLINEITEMTYPE = "TypeOfLineItem";
        private const string m_SVSUMOFONEOFFCHARGEQUANTITIES = "SumOfOneoffChargeQuantities";
        private const string m_SVPENALTYTRANSACTIONS = "PenaltyTransaction";
        private const string m_SVPENALTYKEYS = "PenaltyKeys";
        #endregion

        #region "Control and SWAP value constants"

        //For Budget Billing
        private const string _groupArea_BudgetBillingSummary = "gaBudgetBillingSummary";
        private const string _groupArea_BudgetBillingRateTab = "gaBudgetBillingRateTab";

        //For Tabs
        private const string  m_TAB_UccControl = "uccTabControl";
        private const string m_INFORMATION_GroupArea = "gaOneoffChargeInformation";
        private const string m_ONEOFFCHARGE_TabControl = "tabOneoffCharge";

        /// <summary>
        /// Constants assosiated with the formation of the tabs
        /// </summary>
        private const string m_SUMMARY_Tab = "tabPageSummary";
        private const string m_LINEITEM_Tab = "tabPageLineItem";
        private const string m_CALCULATION_Tab = "tabPageCalculation";
        private const string m_RATETABLE_Tab = "tabPageRateTable";
        
        /// <summary>
        /// Constants assosiated with the formation of the SWAP pages
        /// </summary>
        private const string m_SWAP_CommonUccControl = "uccCommonGroupArea";

        /// <summary>
        /// Control ids for swap targets; the tab handlers pass them through GetDecoratedName before
        /// SwapView, so the raw id alone is not the id on the page.
        /// </summary>
        private const string m_SWAP_SUMMARYUccControl = "uccSummary";
        private const string m_SWAP_SUMMARYGroupArea = "gaSummary";
        private const string m_SWAP_LINEITEMUccControl = "uccLineItem";
        private const string m_SWAP_LINEITEMGroupArea = "gaLineItem";
        private const string m_SWAP_CALCULATIONUccControl = "uccCalculation";
        private const string m_SWAP_CALCULATIONGroupArea = "gaCalculation";
        private const string m_SWAP_RATETABLEUccControl = "uccRateTable";
        private const string m_SWAP_RATETABLEGroupArea = "gaRateTable";
        private const string m_SWAP_TRANSACTIONSUccControl = "uccTransactions";
        private const string m_SWAP_TRANSACTIONSGroupArea = "gaTransactions";
        private const string m_SWAP_PENALTYUccControl = "uccPenalty";
        private const string m_SWAP_PENALTYGroupArea = "gaPenalty";

        #endregion

        #region "Tab page constants"
        /// <summary>
        /// Tab page names kept alongside the tab control ids above.
        /// </summary>
        private const string m_TABSUMMARYPAGE = "Summary";
        private const string m_TABRATETABLEPAGE = "RateTable";
        private const string m_TABCALCULATIONSPAGE = "Calculations";
        private const string m_TABLINEITEMPAGE = "LineItem";
        private const string m_TABTRANSACTIONPAGE = "Transactions";
        #endregion        
        #region "XML Elements"
        private const string m_ACCOUNTADDRESSElement = "AccountAddressInfo";
        private const string m_SERVICEElement = "ServiceInfo";
        #endregion

        #region accids

        /// <summary>
        /// Access ids checked with CurrentUser.HasAccess; accid_ViewRateTableDetail gates
        /// OnClickRateCode.
        /// </summary>
        private const int accid_ViewRateTableDetail = 35665;
        private const int accid_AdjustLineItem = 9996;
        private const int accid_AdjustToZero = 42602;
        private const int accid_PenaltyAssessment = 12262;
        private const int accid_ProjectPenalty = 35652;
        private const int accid_WaivePenalty = 40334;
        private const int accid_ShowDispute = 33346;
        private const int accid_Dispute = 33347;


        #endregion
        #region messages

        #endregion

        #endregion
        /// <summary>
        /// Full address of the viewer page; InitView passes it to OpenWindow, so changing PagePath
        /// or the page constant moves the window's target.
        /// </summary>
        protected override string PageUrl
        {
            get { return base.PagePath + "/" + m_LINEITEMINFOVIEWERPage; }
        }

        /// <summary>
        /// Public constructor
        /// </summary>
        public ManageLineItemInfoviewerApplet() : base()
        {
        }

        /// <summary>
        /// Removes this applet's own state values, including the literal "DecoratorTabpane" key
        /// written by SetDefaultValues and InitialLoad(id), before letting the base class do its
        /// own cleanup.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            this.ClearStateValue(m_SVLINEITEMKEY);
            this.ClearStateValue(_SVLINEITEMTYPE);
            this.ClearStateValue(m_SVSUMOFONEOFFCHARGEQUANTITIES);
            this.ClearStateValue(m_SVPENALTYTRANSACTIONS);
            this.ClearStateValue(m_SVPENALTYKEYS);
            this.ClearStateValue("DecoratorTabpane");
            this.ClearStateValue(m_SVMETERSIZEBASED);
            this.ClearStateValue(m_SVMETERSIZEPROCESSINGMODE);

            base.CleanUpStateSettings();
        }

        /// <summary>
        /// Runs the base defaults first and, only if they succeed, creates empty components for the
        /// current user and registers each one in CompList; a component whose creation or cast
        /// yields null is skipped with no error, so later GetByID calls for it return nothing.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            res += base.SetDefaultValues();
            if (res.IsSuccess)
            {
                ILineItem lineItem = NewComponent(m_LINEITEMMoniker, this.CurrentUser) as ILineItem;
                if (lineItem != null)
                {
                    this.CompList.Add(lineItem, m_LINEITEM);
                }

                ILineItemCollection lineItemColl = NewComponent(m_LINEITEMSMoniker, this.CurrentUser) as ILineItemCollection;
                if (lineItemColl != null)
                {
                    this.CompList.Add(lineItemColl, m_LINEITEMS);
                }
               
                IPaymentCollection payments = NewComponent(m_PAYMENTSMoniker, this.CurrentUser) as IPaymentCollection;
                if (payments != null)
                {
                    this.CompList.Add(payments, m_PAYMENTS);
                }
               
                // Adjustments are created through ServerApplication.NewComponent, unlike the other
                // components, which use the inherited NewComponent.
                IAdjustmentCollection adc = ServerApplication.NewComponent(m_ADJUSTMENTSMoniker, this.CurrentUser) as IAdjustmentCollection;
                if (adc != null)
                {
                    this.CompList.Add(adc, m_ADJUSTMENTS);
                }
                
                IOneoffChargeCollection oneoffCharges = NewComponent(m_ONEOFFCHARGESMoniker, this.CurrentUser) as IOneoffChargeCollection;
                if (oneoffCharges != null)
                {
                    this.CompList.Add(oneoffCharges, m_ONEOFFCHARGES);
                }

                IDepositChargeCollection dcc = NewComponent(m_DEPOSITCHARGESMoniker, this.CurrentUser) as IDepositChargeCollection;
                if (dcc != null)
                {
                    this.CompList.Add(dcc, m_DEPOSITCHARGES);
                }

                IDepositAdjustmentCollection dac = NewComponent(m_DEPOSITADJUSTMENTSMoniker, this.CurrentUser) as IDepositAdjustmentCollection;
                if (dac != null)
                {
                    this.CompList.Add(dac, m_DEPOSITADJUSTMENTS);
                }

                IDispute dispute = NewComponent(m_DISPUTEMoniker, this.CurrentUser) as IDispute;
                if (dispute != null)
                {
                    this.CompList.Add(dispute, m_DISPUTE);
                }

                // for transactions tab
                IPayment payment = NewComponent(m_PAYMENTMoniker, this.CurrentUser) as IPayment;
                if (payment != null)
                {
                    this.CompList.Add(payment, m_PAYMENT);
                }
                // Starts the remembered tab prefix as an empty value; InitialLoad(id) overwrites
                // it when a tab control is clicked.
                this.SaveStateValue("DecoratorTabpane", "");
            }
            return res;
        }


        /// <summary>
        /// Initialize View sets the properties on the LineITem InfoViewer object when the user selects to perform action on a Line Item.
        /// The correcsponding object is entered into the approriate state variable and the InfoViewer Screen is open.
        /// </summary>
        /// <param name="p_objLineItemKey">Selected Line Item to perform the action</param>
        /// <returns>Indication of success of simulation run</returns>
        public Result InitView(object p_objLineItemKey)
        {
            // Entry point for opening the viewer on one line item; the result reports failure from
            // InitInfoViewer or OpenWindow, or an error for a null key.
            Result res = Result.Success;
            // A user without the viewer access id gets Result.Success with no window opened and no
            // state saved.
            if (CurrentUser.HasAccess(GlobalConstants.AccessIDs.ShowLineItemInfoViewer))                
            {
                if (p_objLineItemKey != null)
                {
                    // The viewer is prepared before anything is stored; the key is saved and the
                    // window opened only if this step succeeds.
                    res += InitInfoViewer(p_objLineItemKey, "LineItem");
                    if (res.IsSuccess)
                    {
                        this.SaveStateValue(m_SVLINEITEMKEY, p_objLineItemKey);
                        res += OpenWindow(this.PageUrl, m_WIDTH_LINEITEM_INFOVIEWERPage, m_HEIGHT_LINEITEM_INFOVIEWERPage);
                    }
                }
                else
                {
                    // A null key produces an InvalidLineItemKey error instead of opening the
                    // window.
                    res += new Result(this, (long)BillingResult.CommonResult.InvalidLineItemKey, 
                                      ResultSeverity.Error, "Invalid Line Item key in InitView()");
                }
            }
            return res;
        }

        /// <summary>
        /// Initial Load to fetch the Line Item Object and all the other component objects (money bags).
        /// </summary>
        /// <returns>Success if the load is successful</returns>
        protected override Result InitialLoad()
        {
            // Loads the page the first time; the meter size processing mode is stored in state
            // before the base result is checked, so it is saved even when the base load fails,
            // while RenderPage runs only on success.
            Result res = Result.Success;
            res += base.InitialLoad();
            ProcessUtility processUtil = new ProcessUtility(CurrentUser);
            //This will get the mode which will specify what type of meter wase processed.
            this.SaveStateValue(m_SVMETERSIZEPROCESSINGMODE, processUtil.MeterSizeProcessingMode);
            if (res.IsSuccess)
            {
                res += RenderPage();
            }
            return res;
        }

        protected override Result InitialLoad(string id)
        {
            // For loads raised by a control, records the part of the control id that comes before
            // the tab control name under "DecoratorTabpane".
            Result res = Result.Success;
            res += base.InitialLoad(id);
            //Store the id of the clicked tab 
            if (res.IsSuccess)
            {
                if (id != null && id.Contains(m_TAB_UccControl))
                {
                    // For id "pane1uccTabControl" IndexOf returns 5 and the saved prefix is
                    // "pane1"; an id that begins with the control name gives index 0 and nothing
                    // is saved.
                    int index = id.IndexOf(m_TAB_UccControl);
                    if (index > 0)
                    {
                        string ss = id.Substring(0, index);
                        SaveStateValue("DecoratorTabpane", ss);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Call Back information for the InfoViewr control for the Next button
        /// </summary>
        /// <param name="p_objLineItemKey">Line Item key in the next index</param>
        /// <param name="p_bWindowClosed">Indication is infoviewer is closed</param>
        /// <returns>Success if the call back method is successfull</returns>
        public override Result InfoNextButtonClicked(object p_objLineItemKey, bool p_bWindowClosed)
        {
            // Moves the viewer to the next line item; a null key returns success without calling
            // the base class or touching state.
            Result res = Result.Success;
            if (p_objLineItemKey != null)
            {
                res += base.InfoNextButtonClicked(p_objLineItemKey, p_bWindowClosed);
                // A key that converts to NullDefault.StringDefault is treated as empty, so the
                // stored key is left as it was and the page is not re-rendered.
                if (res.IsSuccess && Converter.CastToString(p_objLineItemKey) != NullDefault.StringDefault)
                {
                    // The key is stored as a long here, whereas InitView stores whatever object it
                    // was given.
                    long lineItemNumber = Converter.CastToLong(p_objLineItemKey);
                    SaveStateValue(m_SVLINEITEMKEY, lineItemNumber);
                    res += RenderPage();
                }
                // Set whenever the key is non-null, even if the base call or RenderPage failed.
                PerformToWindow = true;
            }
            return res;
        }

        /// <summary>
        /// Call Back information for the InfoViewr control for the Previous button
        /// </summary>
        /// <param name="p_objLineItemKey">Line Item key in the previous index</param>
        /// <param name="p_bWindowClosed">Indication is infoviewer is closed</param>
        /// <returns>Success if the call back method is successfull</returns>
        public override Result InfoPreviousButtonClicked(object p_objLineItemKey, bool p_bWindowClosed)
        {
            // Mirror of InfoNextButtonClicked for the Previous button: same null check, same
            // empty-key check, same save-then-render order.
            Result res = Result.Success;
            if (p_objLineItemKey != null)
            {
                res += base.InfoPreviousButtonClicked(p_objLineItemKey, p_bWindowClosed);
                if (res.IsSuccess && Converter.CastToString(p_objLineItemKey) != NullDefault.StringDefault)
                {
                    long lineItemNumber = Converter.CastToLong(p_objLineItemKey);
                    SaveStateValue(m_SVLINEITEMKEY, lineItemNumber);
                    res += RenderPage();
                }
                PerformToWindow = true;
            }
            return res;
        }

        /// <summary>
        /// Placeholder tab fill handler; performs no action.
        /// </summary>
        /// <param name="p_keys"></param>
        /// <returns></returns>
        public Result DummyTabFill(params object[] p_keys)
        {
            // Always returns success and does nothing with its keys.
            Result res = Result.Success;
            return res;
        }

        #region Adjust Line Item

        /// <summary>
        /// Call Back information for the  Adjust Line Item  Tool Bar Menu.
        /// </summary>    
        /// <returns>Success if the call back method is successfull</returns>
        public Result OnClickAdjustLineItem()
        {
            // Opens the adjust applet for the line item currently held in CompList under
            // m_LINEITEM, passing its LineItemKey; OnCloseAdjustLineItem is registered as the
            // callback for when that applet closes.
            Result res = Result.Success;
            ILineItem lineItem = CompList.GetByID(m_LINEITEM) as ILineItem;
            if (lineItem != null)
            {
                res += CallChildApplet(m_ADJUSTLINEITEM_Applet, new EventDelegate(OnCloseAdjustLineItem), lineItem.LineItemKey);
            }
            else
            {

                // Reached when CompList has no ILineItem under that name, for instance if
                // SetDefaultValues could not create one.
                res += new Result(this, (long)CommonResult.InvalidLineItemKey, ResultSeverity.Error, "NULL Line Item object in OnClickAdjustLineItem().");
            }
            return res;
        }

        public Result OnCloseAdjustLineItem(params object[] p_objParams)
        {
            // Ignores whatever the closing applet returns and simply re-renders the page so the
            // adjusted amounts show.
            Result res = Result.Success;

            res += RenderPage();

            return res;
        }

        #endregion

        #region PAYMENT VERSION 8
        public Result OnClickAdjustLineItemToZero()
        {
            // Only shows the confirmation message with the id "ConfirmAdjustLineItemToZero"; it
            // changes nothing by itself.
            Result res = Result.Success;
            res += DisplayMessage("ConfirmAdjustLineItemToZero");
            return res;            
        }

        public Result OnConfirmAdjustLineItemZero(params object[] p_objResponse)
        {
            // Acts only when the first response value converts to exactly "Yes" (an ordinal,
            // case-sensitive match); an empty array or any other answer returns success with no
            // change.
            Result res = Result.Success;

            if (p_objResponse.Length > 0)
                if (Converter.CastToString(p_objResponse[0]).Equals("Yes"))
                {
                    // The adjustment runs first, and the page is re-rendered only if it succeeded,
                    // so a failed adjustment leaves the old figures on screen.
                    res += AdjustLineItemToZero();
                    if (res.IsSuccess)
                    {
                        res += RenderPage();
                    }
                }  
            return res;
        }
        #endregion

        #region "Tab methods"

        public Result OnClickCalculationsTab(params object[] p_Keys)
        {
            // Builds the calculation tab in three steps, each run only if the ones before it
            // succeeded: FillTab loads the container control for the tab id in the first key,
            // SwapView places the group area into the decorated calculation control, and
            // RenderCalculationTab fills it.
            Result res = Result.Success;

            // Nothing happens unless there are more keys than NullDefault.IntDefault; only the
            // first key is used, converted to a string.
            if (p_Keys.Length > NullDefault.IntDefault)
            {
                res += FillTab(VContext.SourceID, Converter.CastToString(p_Keys[0]), 
                               PagePath + "/" + m_LINEITEM_CALCULATIONTABInnerContainerControlPage);
                if (res.IsSuccess)
                {                    
                    res += SwapView(GetDecoratedName(m_SWAP_CALCULATIONUccControl), 
                                    PagePath + "/" + m_LINEITEM_CALCULATIONTABInnerGroupAreaPage);
                }
                if (res.IsSuccess)
                {
                    res += RenderCalculationTab();
                }
            }                
            return res;
        }

        public Result OnClickLineItemTab(params object[] p_Keys)
        {
            // Same fill, swap and render sequence as the calculation tab, using the line item
            // tab's container, group area and RenderLineItemTab.
            Result res = Result.Success;
            
            if(p_Keys.Length > NullDefault.IntDefault)
            {
                res += FillTab(VContext.SourceID, Converter.CastToString(p_Keys[0]), 
                               PagePath + "/" + m_LINEITEM_LINEITEMTABInnerContainerControlPage);
                if (res.IsSuccess)
                {
                    res += SwapView(GetDecoratedName(m_SWAP_LINEITEMUccControl), 
                                    PagePath + "/" + m_LINEITEM_LINEITEMTABInnerGroupAreaPage);
                }
                if (res.IsSuccess)
                {                  
                    res += RenderLineItemTab();                             
                }
            }
            return res;
        }

        public Result OnClickRateTableTab(params object[] p_Keys)
        {
            // Same fill, swap and render sequence again, for the rate table tab and
            // RenderRateTableTab.
            Result res = Result.Success;
            
            if (p_Keys.Length > NullDefault.IntDefault)
            {
                res += FillTab(VContext.SourceID, Converter.CastToString(p_Keys[0]), 
                               PagePath + "/" + m_LINEITEM_RATETABLETABInnerContainerControlPage);
                if (res.IsSuccess)
                {
                    res += SwapView(GetDecoratedName(m_SWAP_RATETABLEUccControl), 
                                    PagePath + "/" + m_LINEITEM_RATETABLETABInnerGroupAreaPage);
                }
                if (res.IsSuccess)
                {
                    res += RenderRateTableTab();
                }
            }
            return res;
        }

        public Result OnClickRateCode(params object[] p_Keys)
        {
            // Opens the rate table detail applet for the rate code in the first key, converted to
            // an int; users without accid_ViewRateTableDetail, and calls with null or too few
            // keys, get success with no applet opened.
            Result res = Result.Success;
            if (res.IsSuccess && CurrentUser.HasAccess(accid_ViewRateTableDetail) &&
                p_Keys != null && p_Keys.Length > Welririx.Core.Business.NullDefault.IntDefault)
            {
                // No close callback is given, so the viewer is not re-rendered when the detail
                // applet closes.
                res += CallChildApplet(m_RATETABLEDETAIL_Applet, null, Converter.CastToInt(p_Keys[0]));
            }
            return res;
        }

        public Result OnclickTransactionMethod(params object[] p_Keys)
        {
            // Always returns success and takes no action on its keys.
            Result res = Result.Success;
            return res;
        }

        public Result OnClickTransactionsTab(params object[] p_Keys)
        {
            // The transactions tab fills its container but does not swap in a group area; instead
            // it fills the "grdTransactions" grid with a pager built by PopulateTransactionsGrid.
            Result res = Result.Success;
            
            if (p_Keys.Length > NullDefault.IntDefault)
            {
                res += FillTab(VContext.SourceID, Converter.CastToString(p_Keys[0]), 
                               PagePath + "/" + m_LINEITEM_TRANSACTIONSTABInnerContainerControlPage);
                if (res.IsSuccess)
                {
                    // Starts as null and is set by PopulateTransactionsGrid through the ref
                    // argument; if it is still null afterwards, no data is added.
                    DataTablePager dataTablePager = null;
                    res += PopulateTransactionsGrid(ref dataTablePager);
                    if (res.IsSuccess)
                    {
                        // If no control with this id is found on the page, the pager's data is
                        // dropped and the method still returns success.
                        Grid grid = (Grid)FindControl("grdTransactions");
                        if (grid != null && dataTablePager != null)
                        {
                            res += grid.AddData(dataTablePager);
                        }
                    }
                }
            }
            return res;
        }
        #endregion
    }
}
