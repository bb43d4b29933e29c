/*
 * Gathers and renders the penalty, refund and dispute details of a line item for the info viewer.
 * Key collectors load a component collection and append distinct keys to lists the caller
 * supplies: penalty keys from account activities, penalized line item keys from line item
 * penalties, and refunded adjustment, overpayment and deposit charge keys from refund items.
 * Render methods place labels and text templates through a DynamicGUI, setting its parent before
 * each addition. Penalty rendering draws on page state, a paged dataset of penalty transactions
 * and a list of penalty keys, and fills a penalty stage table whose columns are built by one
 * helper and whose rows are added by another. Every method adds errors to the Result it returns
 * instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;

using Welririx.Core;
using Welririx.Core.Credentials;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Localization;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
    /// <summary>
    /// Render bill information for the bill info viewer view.
    /// </summary>
    public partial class ManageLineItemInfoviewerApplet : InfoViewerApplet
    {
        #region Enumerations

        /// <summary>
        /// Each member has an explicit integer from 0 through 11, so casting between this enum and
        /// int gives those fixed numbers.
        /// </summary>
        public enum LineItemSetUpType
        {
            RefundType = 0,
            PaymentType = 1,
            CreditAdjustmentType = 2,
            DebitAdjustmentType = 3,
            OneoffChargeType = 4,
            LineItemType = 5,
            DepositType = 6,
            CreditDepositAdjustmentType = 7,
            DebitDepositAdjustmentType = 8,
            PenaltyType = 9,
            ReversalType = 10,
            NSFType = 11
        }

        #endregion Enumerations

        #region Result Codes

        /// <summary>
        /// Specific result codes to be defined at this level.
        /// </summary>
        public struct ResultCodesApplet
        {
            /// <summary>
            /// Codes passed to the Result constructors in this class: NULLComponent when a
            /// component factory gives back no usable object, FAILEDLoad when a collection load
            /// fails, and FAILEDOperation for caught exceptions and a failed dispute load.
            /// </summary>
            public const long NOTFOUNDControl = 0L;
            public const long NULLLineItemKey = 1L;
            public const long NULLComponent = 2L;
            public const long FAILEDLoad = 3L;
            public const long FAILEDOperation = 4L;
        };

        #endregion Result Codes

        #region Penalty

        /// <summary>
        /// Adds one row to the stage table for each stage of the penalty, in the column order set
        /// by CreateSchemaForPenaltyStageDataTable. It sets showDailyNumber to true if any stage
        /// has DailyNumberOfDays above zero. For example, stages with 0 and 3 daily days give true.
        /// If a row add throws, the rows added before it remain and the error is returned as
        /// FAILEDOperation.
        /// </summary>
        private Result CreatePenaltyStageData(DataTable penaltyStageTable,
            ILineItemPenalty lineItemPenalty,
            out bool showDailyNumber)
        {
            Result result = Result.Success;
            bool tempShowDailyNumber = NullDefault.BoolDefault;

            try
            {
                foreach (ILineItemPenaltyStage stage in lineItemPenalty.LineItemPenaltyStages)
                {
                    // Any stage with daily days shows the daily number column.
                    if (stage.DailyNumberOfDays > 0)
                    {
                        tempShowDailyNumber = true;
                    }

                    // The values are positional, so their order and types must match the eight
                    // columns of the schema. The charge amount holds the flat amount when that is
                    // above zero, otherwise the penalty percentage.
                    penaltyStageTable.Rows.Add(new object[] {
                        Converter.CastToString(stage.PenaltyDate),
                        Converter.CastToString(stage.PenaltyFrequency.FrequencyType),
                        stage.PenaltyFrequency.NumberOfDays,
                        (stage.PenaltyFrequency.FlatAmount > 0) ? stage.PenaltyFrequency.FlatAmount : stage.PenaltyFrequency.PenaltyPercentage,
                        stage.LineItemAmount,
                        stage.PenaltyAmount,
                        stage.LineItemPenaltyStageKey,
                        stage.DailyNumberOfDays
                    });
                }
            }
            catch (Exception e)
            {
                result += new Result(this,
                                     ResultCodesApplet.FAILEDOperation,
                                     ResultSeverity.Error,
                                     e.Message);
            }
            // The out parameter is assigned after the try/catch so that it is set on both the
            // success and the exception path.
            showDailyNumber = tempShowDailyNumber;
            return (result);
        }

        /// <summary>
        /// Adds the eight gc-prefixed columns that CreatePenaltyStageData fills by position.
        /// Calling this on a table that already has one of these column names throws, and that
        /// error comes back as FAILEDOperation.
        /// </summary>
        private Result CreateSchemaForPenaltyStageDataTable(DataTable p_dtPenaltyStageInformation)
        {
            Result result = Result.Success;

            try
            {
                p_dtPenaltyStageInformation.Columns.Add(new DataColumn("gcPenaltyStageCharge", typeof(string)));
                p_dtPenaltyStageInformation.Columns.Add(new DataColumn("gcFrequencyType", typeof(string)));
                p_dtPenaltyStageInformation.Columns.Add(new DataColumn("gcNumberOfDays", typeof(int)));
                p_dtPenaltyStageInformation.Columns.Add(new DataColumn("gcChargeAmount", typeof(double)));
                p_dtPenaltyStageInformation.Columns.Add(new DataColumn("gcLineItemAmount", typeof(decimal)));
                p_dtPenaltyStageInformation.Columns.Add(new DataColumn("gcPenaltyAmount", typeof(decimal)));
                p_dtPenaltyStageInformation.Columns.Add(new DataColumn("gcPenaltyStageKey", typeof(int)));
                p_dtPenaltyStageInformation.Columns.Add(new DataColumn("gcDailyNumber", typeof(int)));
            }
            catch (Exception e)
            {
                result += new Result(this,
                    ResultCodesApplet.FAILEDOperation,
                    ResultSeverity.Error,
                    e.Message);
            }

            return (result);
        }

        /// <summary>
        /// Loads the account activities for a line item setup and a bill, then appends each penalty
        /// key not already in the caller's list. Entries already in the list are kept. If the load
        /// fails, a FAILEDLoad error is added. If the component is null, a NULLComponent error is
        /// added.
        /// </summary>
        private Result GetPenaltyKey(int p_iBillKey, int p_iLineItemSetupKey, ArrayList p_arrPenaltyKey)
        {
            Result result = Result.Success;

            // The 'as' cast gives null when the moniker yields no IAccountActivityCollection,
            // which leads to the NULLComponent branch.
            IAccountActivityCollection accountActivities = ServerApplication.NewComponent(m_ACCOUNTACTIVITYSMoniker, CurrentUser) as IAccountActivityCollection;

            if (accountActivities != null)
            {
                // Note the argument order: the setup key comes first and the bill key second.
                result += accountActivities.LoadAccountActivityDetails(p_iLineItemSetupKey, p_iBillKey);

                if (result.IsSuccess)
                {
                    foreach (IAccountActivity accountActivity in accountActivities)
                    {
                        if (!p_arrPenaltyKey.Contains(accountActivity.Penalty.PenaltyKey))
                        {
                            p_arrPenaltyKey.Add(accountActivity.Penalty.PenaltyKey);
                        }
                    }
                }
                else
                {
                    result += new Result(this,
                                        ResultCodesApplet.FAILEDLoad,
                                        ResultSeverity.Error,
                                        "Load failed on Account Activity collection object in GetPenaltyAndApplicationFeeKey()");
                }
            }
            else
            {
                result += new Result(this,
                                        ResultCodesApplet.NULLComponent,
                                        ResultSeverity.Error,
                                        "Null AccountActivity object in GetPenaltyAndApplicationFeeKey()");
            }

            return (result);
        }

        #endregion Penalty

        #region Refund

        /// <summary>
        /// Loads the refund items of a line item and sorts each item's key into one of three caller
        /// lists. refundKey is first set from the collection's Refund and is then overwritten by
        /// each item's RefundKey, so the last item's value wins. With no items, refundKey keeps its
        /// default, the lists are untouched and the method succeeds. A failed load returns that
        /// failure with no extra error.
        /// </summary>
        private Result GetRefundedItemKeys(long lineItemKey, out int refundKey, ArrayList refundedAdjustmentKeys, ArrayList refundedOverpaymentKeys, ArrayList depositChargeKeys)
        {
            Result result = Result.Success;
            refundKey = NullDefault.IntDefault;

            IRefundItemCollection refundedItems = ServerApplication.NewComponent<IRefundItemCollection>(CurrentUser);

            if (refundedItems != null)
            {
                result += refundedItems.LoadRefundItems(lineItemKey);

                if (result.IsSuccess &&
                    refundedItems.Count > 0)
                {
                    refundKey = refundedItems.Refund;
                    foreach (IRefundItem refundItem in refundedItems)
                    {
                        // Key 1 means unknown, so only keys above 1 count. The checks stop at the
                        // first match, so an item with both an adjustment and a payment key is
                        // listed only as an adjustment. For example, adjustment 1 with payment 57
                        // adds 57 to the overpayment list. An item whose three keys are all 1 or
                        // less adds nothing.
                        if (refundItem.Adjustment.AdjustmentKey > 1)
                        {
                            refundedAdjustmentKeys.Add(refundItem.Adjustment.AdjustmentKey);
                        }
                        else if (refundItem.Payment.PaymentKey > 1) // 1 is unknown payment key
                        {
                            refundedOverpaymentKeys.Add(refundItem.Payment.PaymentKey);
                        }
                        else if (refundItem.DepositCharge.DepositChargeKey > 1)//DepositCharge unknown key is 1.
                        {
                            depositChargeKeys.Add(refundItem.DepositCharge.DepositChargeKey);
                        }
                        refundKey = refundItem.Refund.RefundKey;
                    }
                }
            }
            else
            {
                result += new Result(this,
                                      ResultCodesApplet.NULLComponent,
                                      ResultSeverity.Error,
                                      "Null RefundItemCollection object in GetRefundedItemKeys()");
            }
            return (result);
        }

        #endregion Refund

        #region LineItemPenalty

        /// <summary>
        /// Loads the line item penalties for the given penalty keys and account, then appends each
        /// line item key not already in the caller's list. Unlike the other collectors, it creates
        /// its component through the instance NewComponent.
        /// </summary>
        private Result GetPenalizeLineItemKeys(ArrayList p_arrPenaltyKey, int p_iBillRunKey, int p_iAccountKey, ArrayList p_arrLineItemKeys)
        {
            Result result = Result.Success;

            ILineItemPenaltyCollection lineItemPenalties = NewComponent(m_LINEITEMPENALTYSMoniker, CurrentUser) as ILineItemPenaltyCollection;

            if (lineItemPenalties != null)
            {
                result += lineItemPenalties.LoadPenalizeLineItems(p_arrPenaltyKey, p_iAccountKey);
                if (result.IsSuccess)
                {
                    foreach (ILineItemPenalty current in lineItemPenalties)
                    {
                        if (!p_arrLineItemKeys.Contains(current.LineItem.LineItemKey))
                        {
                            p_arrLineItemKeys.Add(current.LineItem.LineItemKey);
                        }
                    }
                }
                else
                {
                    result += new Result(this,
                                         ResultCodesApplet.FAILEDLoad,
                                         ResultSeverity.Error,
                                         "Load failed on LineItem Penalty Collection object in GetPenalizeLineItemKeys()");
                }
            }
            else
            {
                result += new Result(this,
                                   ResultCodesApplet.NULLComponent,
                                   ResultSeverity.Error,
                                   "Null LineItemPenaltyCollection object in GetPenalizeLineItemKeys()");
            }
            return (result);
        }

        /// <summary>
        /// For each penalty key, sums TRANAMT over the rows of the first table in the state dataset
        /// whose PENALTYKEY matches and whose TRANSACTIONTYPE is 3. For key 12 the filter is
        /// "PENALTYKEY = 12 AND TRANSACTIONTYPE =3". It then adds a summary template holding the
        /// formatted currency total and a clickable run-number label. When the dataset is null,
        /// nothing is added and the method succeeds.
        /// </summary>
        private Result RenderPenaltyRunDetails(DynamicGUI p_objDynamicGUI, ArrayList p_arrPenaltyKey)
        {
            Result result = Result.Success;

            DataSet penaltyTransactions = ((DataSetPager)GetStateValue(m_SVPENALTYTRANSACTIONS)).DataSet;

            if (penaltyTransactions != null)
            {
                object penaltyTranAmount;
                foreach (int penaltyKey in p_arrPenaltyKey)
                {
                    penaltyTranAmount = penaltyTransactions.Tables[0].Compute("Sum(TRANAMT)", "PENALTYKEY = " + penaltyKey + " AND TRANSACTIONTYPE =" + 3);

                    // The parent is reset on every pass because the previous pass left it on that
                    // key's template. The key suffix keeps the template and label IDs distinct for
                    // each key.
                    p_objDynamicGUI.SetParent("gaSummaryOtherInformation");

                    result += p_objDynamicGUI.AddTextTemplate("ttPenaltyKeySummary" + penaltyKey, "{0} {1}", 500, true);

                    // Switching the parent to the new template puts the two labels below into its
                    // {0} and {1} slots.
                    p_objDynamicGUI.SetParent("ttPenaltyKeySummary" + penaltyKey);

                    result += p_objDynamicGUI.AddLabel("lblPenaltySummary#" + penaltyKey, "&nbsp;&nbsp;" + Converter.ConvertToDecimal(penaltyTranAmount).ToString("C") + " Charged in Penalty Run # ", NullDefault.StringDefault, true);
                    result += p_objDynamicGUI.AddLabel("lblPenaltyKey_" + penaltyKey, Converter.CastToString(penaltyKey), "OnClickPenaltyRun", true);
                }
            }
            return (result);
        }

        /// <summary>
        /// For each row of p_dtLineItemKey, this reloads the shared penalty collection with the
        /// state penalty keys and that row's LineItemKey. It adds a header for each penalty table
        /// not yet shown, takes the node details from the first penalty only, and adds stage rows
        /// for every penalty. It then builds a detail group area for the line item. Because result
        /// accumulates across rows, a failure stops the loading and rendering for every later row.
        /// </summary>
        private Result RenderPenaltyTableInformation(DynamicGUI p_objDynamicGui, ILineItemPenaltyCollection p_objLineItemPenalties, DataTable p_dtLineItemKey)
        {
            Result result = Result.Success;
            ArrayList alPenaltyTable = new ArrayList();

            foreach (DataRow dataRow in p_dtLineItemKey.Rows)
            {
                string sNodeSource = NullDefault.StringDefault;
                string sNodeType = NullDefault.StringDefault;
                string sMaximumMinimumCharge = NullDefault.StringDefault;
                string sEffectiveDate = NullDefault.StringDefault;
                int iNode = NullDefault.IntDefault;

                long lLineItemKey = Converter.CastToLong(dataRow["LineItemKey"]);

                //Dataset with the specified schema
                DataTable dtPenaltyStage = new DataTable();
                bool showDailyNumber = NullDefault.BoolDefault;
                result += CreateSchemaForPenaltyStageDataTable(dtPenaltyStage);

                if (result.IsSuccess)
                {/// Get the data.
                    ArrayList alPenaltyKeys = (ArrayList)GetStateValue(m_SVPENALTYKEYS);

                    result += p_objLineItemPenalties.LoadPenaltyLineItems(alPenaltyKeys, lLineItemKey);
                }
                if (result.IsSuccess)
                {
                    foreach (ILineItemPenalty objLineItemPenalty in p_objLineItemPenalties)
                    {
                        // alPenaltyTable is declared outside the row loop, so a penalty table
                        // shared by several line items gets only one header.
                        if (!alPenaltyTable.Contains(objLineItemPenalty.PenaltyTable.PenaltyTableKey))
                        {
                            //There might to be muliptle Line Item's Line Item Setup for the view in People Aware.Hence checking existance of Line Item Setups
                            alPenaltyTable.Add(objLineItemPenalty.PenaltyTable.PenaltyTableKey);

                            string sPenaltyCode = objLineItemPenalty.PenaltyTable.PenaltyCode.Code;
                            int iPenaltyTable = objLineItemPenalty.PenaltyTable.PenaltyTableKey;

                            string sEffective = NullDefault.StringDefault;
                            if (objLineItemPenalty.PenaltyTable.EffectiveDate != NullDefault.DateTimeDefault)
                            {
                                sEffective = "effective " + objLineItemPenalty.PenaltyTable.EffectiveDate.ToShortDateString();
                            }

                            //Add Penalty Table Image
                            p_objDynamicGui.SetParent("gaPenaltyTabInformation");

                            // The template's slot count matches the number of labels: three when
                            // an effective date is shown, otherwise two.
                            if (sEffective != NullDefault.StringDefault)
                            {
                                result += p_objDynamicGui.AddTextTemplate("ttPenaltyCode" + iPenaltyTable, "{0} {1} {2}", 600, true, "BulletImage.gif");
                            }
                            else
                            {
                                result += p_objDynamicGui.AddTextTemplate("ttPenaltyCode" + iPenaltyTable, "{0} {1}", 600, true, "BulletImage.gif");
                            }
                            p_objDynamicGui.SetParent("ttPenaltyCode" + iPenaltyTable);

                            if (result.IsSuccess)
                            {
                                result += p_objDynamicGui.AddLabel("lblPenaltyCode#" + iPenaltyTable, "&nbsp;&nbsp;Penalty Code ", NullDefault.StringDefault, true);
                                result += p_objDynamicGui.AddLabel("lblPenaltyInfoviewer_" + iPenaltyTable, "  " + HttpUtility.HtmlEncode(sPenaltyCode), "OnClickPenaltyCode", false);

                                if (sEffective != NullDefault.StringDefault)
                                {
                                    result += p_objDynamicGui.AddLabel("lblPenaltyEffective" + iPenaltyTable, sEffective, NullDefault.StringDefault, false);
                                }
                            }
                        } //if (!alPenaltyTable.Contains(objLineItemPenalty.PenaltyTable.PenaltyTableKey))

                        // iNode starts at the default value and is incremented for each penalty,
                        // so this block runs only for the first penalty of the line item.
                        if (iNode == NullDefault.IntDefault)
                        {

                            if (objLineItemPenalty.PenaltyTableDetail.NodeSource != NullDefault.StringDefault)
                            {
                                string sSourceDesc = NullDefault.StringDefault;

                                result += GetPenaltySourceName(objLineItemPenalty.PenaltyTableDetail.NodeSource, out sSourceDesc);

                                if (result.IsSuccess)
                                {
                                    sNodeSource = sSourceDesc + " " + objLineItemPenalty.PenaltyTableDetail.NodeName;
                                }
                            }

                            if (objLineItemPenalty.PenaltyTableDetail.IsDailyInterest)
                            {
                                sNodeType = "Is Daily Interest";
                            }
                            // Minimum is checked before maximum. If both equal the penalty amount,
                            // "Maximum Charge" wins. For example, min 5, max 5 and penalty 5 give
                            // "Maximum Charge".
                            if (objLineItemPenalty.PenaltyTableDetail.MinAmount > 0
                                && objLineItemPenalty.PenaltyAmount == objLineItemPenalty.PenaltyTableDetail.MinAmount)
                            {
                                sMaximumMinimumCharge = "Minimum Charge";
                            }
                            if (objLineItemPenalty.PenaltyTableDetail.MaxAmount > 0
                                && objLineItemPenalty.PenaltyAmount == objLineItemPenalty.PenaltyTableDetail.MaxAmount)
                            {
                                sMaximumMinimumCharge = "Maximum Charge";
                            }

                            if (objLineItemPenalty.PenaltyTableDetail.EffectiveDate != NullDefault.DateTimeDefault)
                            {
                                sEffectiveDate = "Effective " + objLineItemPenalty.PenaltyTableDetail.EffectiveDate.ToShortDateString();
                            }
                        }

                        iNode++;
                        // showDailyNumber is reassigned by each call, so the value passed to
                        // RenderPenaltyStageDetails comes from the last penalty's stages.
                        result += CreatePenaltyStageData(dtPenaltyStage, objLineItemPenalty, out showDailyNumber);
                    }// foreach (ILineItemPenalty objLineItemPenalty in p_objLineItemPenalties)

                    if (result.IsSuccess)
                    {
                        p_objDynamicGui.SetParent(m_SWAP_PENALTYGroupArea);
                        // The group area ID ends with the line item key, and the later SetParent
                        // calls use that same ID to attach this line item's details.
                        result += CreateDynamicGroupArea(p_objDynamicGui, "gaPenaltyDetailInformation" + lLineItemKey, "32x32_RateTableDetail.gif", "DETAIL");
                    }
                    if (result.IsSuccess)
                    {
                        // Each detail line is added only when its string was set. The parent is
                        // set again before each one so that it lands in this line item's detail
                        // area.
                        if (sNodeSource != NullDefault.StringDefault)
                        {
                            p_objDynamicGui.SetParent("gaPenaltyDetailInformation" + lLineItemKey);
                            result += CreateDynamicTemplate(p_objDynamicGui, 500, "NodeSourceSummary" + lLineItemKey, sNodeSource);
                        }
                        if (sNodeType != NullDefault.StringDefault)
                        {
                            p_objDynamicGui.SetParent("gaPenaltyDetailInformation" + lLineItemKey);
                            result += CreateDynamicTemplate(p_objDynamicGui, 500, "DailyInterest" + lLineItemKey, sNodeType);
                        }
                        if (sMaximumMinimumCharge != NullDefault.StringDefault)
                        {
                            p_objDynamicGui.SetParent("gaPenaltyDetailInformation" + lLineItemKey);
                            result += CreateDynamicTemplate(p_objDynamicGui, 500, "MinMaxCharge" + lLineItemKey, sMaximumMinimumCharge);
                        }
                        if (sEffectiveDate != NullDefault.StringDefault)
                        {
                            p_objDynamicGui.SetParent("gaPenaltyDetailInformation" + lLineItemKey);
                            result += CreateDynamicTemplate(p_objDynamicGui, 500, "PenaltyDetailEffective" + lLineItemKey, sEffectiveDate);
                        }

                        p_objDynamicGui.SetParent("gaPenaltyDetailInformation" + lLineItemKey);
                        result += RenderPenaltyStageDetails(p_objDynamicGui, lLineItemKey, dtPenaltyStage, showDailyNumber);
                    }// if (result.IsSuccess)
                }
            } //foreach (DataRow dataRow in p_dtLineItemKey.Rows)	

            return (result);
        }

        #endregion LineItemPenalty

        #region Common LineItem

        /// <summary>
        /// Swaps in the common group area control and fills its gaLineItemInformation area with the
        /// bill number, the line item code and description, and the print text. Long texts are
        /// shortened to 40 characters plus "...", with the full text as the tooltip. For example, a
        /// 55-character code and description shows 43 characters. An empty print text adds a blank
        /// entry instead.
        /// </summary>
        private Result RenderCommonLineItemFYIInformationSection(ILineItem lineItem)
        {
            Result result = Result.Success;
            result += SwapView(m_SWAP_CommonUccControl, this.PagePath + "/LineItemInfoviewerCommonGroupAreaSwap.ascx");
            if (result.IsSuccess)
            {
                // The group area is looked up only after the swap has succeeded.
                GroupArea gaCommonLineItemFYI = FindControl("gaLineItemInformation") as GroupArea;
                DynamicGUI dynamicGUICommon = new DynamicGUI(gaCommonLineItemFYI);

                dynamicGUICommon.SetParent("gaLineItemInformation");

                // add number to group
                string strBillNo = NullDefault.StringDefault;
                strBillNo = "<B>Bill #&nbsp;</B>" + HttpUtility.HtmlEncode(lineItem.Bill.BillNumber);

                result += AddLineItemTextTemplate(dynamicGUICommon, "ttbillNo", "lblBillNo", strBillNo, "gaLineItemInformation", "Bill Number");


                // add line item code
                string strlblLineItem = NullDefault.StringDefault;
                string strlblLineItemToolTip = "Line Item Information";
                strlblLineItem = lineItem.LineItemSetup.Code + " - " + lineItem.LineItemSetup.Description;

                if (strlblLineItem.Length > 40)
                {
                    strlblLineItemToolTip = strlblLineItem;
                    // Remove keeps the first 40 characters. Truncation happens before HTML
                    // encoding, so the encoded label can be longer than 43 characters.
                    strlblLineItem = strlblLineItem.Remove(40, strlblLineItem.Length - 40);
                    strlblLineItem += "...";
                }

                result += AddLineItemTextTemplate(dynamicGUICommon, "ttLineItem", "lblLineItem", "<B>Line Item:&nbsp;</B>" + HttpUtility.HtmlEncode(strlblLineItem), "gaLineItemInformation", strlblLineItemToolTip);

                // add print text
                string strPrintText = lineItem.PrintText;
                string strlblPrintTextToolTip = "Line Item Print Text";

                if (lineItem.PrintText.Length > 40)
                {
                    strPrintText = lineItem.PrintText.Remove(40, lineItem.PrintText.Length - 40);
                    strPrintText += "...";
                    strlblPrintTextToolTip = lineItem.PrintText;

                }
                // An empty print text takes the blank branch, which adds an entry with empty text
                // and tooltip and a final false argument.
                if (strPrintText != NullDefault.StringDefault)
                {
                    result += AddLineItemTextTemplate(dynamicGUICommon, "ttPrintText", "lblPrintText", "<B>Print Text:&nbsp;</B>" + HttpUtility.HtmlEncode(strPrintText), "gaLineItemInformation", strlblPrintTextToolTip);
                }
                else
                {
                    result += AddLineItemTextTemplate(dynamicGUICommon, "ttBlank", "lblBlank", "", "gaLineItemInformation", "", false);
                }
            }
            return result;
        }

        #endregion Common LineItem

        #region Penalty Source

        /// <summary>
        /// Fills a six-column table through LoadAccountAddressOrServiceList with "PenaltyInfo",
        /// then returns the gcName of the first row whose gcNodeSource equals the given source.
        /// With no match, the display name stays at its default and the result is still a success.
        /// A failed load returns that failure with no extra error.
        /// </summary>
        private Result GetPenaltySourceName(string p_sNodeSource, out string p_sDisplayName)
        {
            Result result = Result.Success;
            p_sDisplayName = NullDefault.StringDefault;

            DataTable dtPenaltyRevenue = new DataTable();

            dtPenaltyRevenue.Columns.Add("gcName", typeof(String));
            dtPenaltyRevenue.Columns.Add("gcQualifiedColumn", typeof(String));
            dtPenaltyRevenue.Columns.Add("gcProductFamily", typeof(String));
            dtPenaltyRevenue.Columns.Add("gcNodeSource", typeof(String));
            dtPenaltyRevenue.Columns.Add("gcCanHaveChildren", typeof(String));
            dtPenaltyRevenue.Columns.Add("gcPenaltyType", typeof(String));

            IPenaltyTableDetailCollection penaltyTableDetails = NewComponent("Welririx.Billing.PenaltyTableDetailCollection", CurrentUser) as IPenaltyTableDetailCollection;

            if (penaltyTableDetails != null)
            {
                result += penaltyTableDetails.LoadAccountAddressOrServiceList("PenaltyInfo", ref dtPenaltyRevenue);

                if (result.IsSuccess)
                {
                    // Single quotes are doubled for the DataTable.Select filter, and a null source
                    // is treated as an empty string. For example, O'Neil becomes 'O''Neil'.
                    DataRow[] drSources = dtPenaltyRevenue.Select("gcNodeSource = '" + (p_sNodeSource ?? string.Empty).Replace("'", "''") + "'");
                    foreach (DataRow drSource in drSources)
                    {
                        p_sDisplayName = Converter.CastToString(drSource["gcName"]);
                        // The break keeps only the first matching row's name.
                        break;
                    }
                }
            }
            else
            {
                result += new Result(this,
                                     ResultCodesApplet.NULLComponent,
                                     ResultSeverity.Error,
                                     "Null Penalty Table Details Object  in GetPenaltySourceName().");
            }

            return (result);
        }

        #endregion Penalty Source

        #region Dispute

        /// <summary>
        /// Copies into p_objDispute the first dispute found on the line item. If the line item has
        /// none, it uses the first dispute on the line item's bill. If neither has a dispute,
        /// p_objDispute is left untouched. Only a failed line item load adds FAILEDOperation; a
        /// failed bill load returns its own failure with nothing added.
        /// </summary>
        private Result LoadDisputedLineItem(ILineItem p_objLineItem, IDispute p_objDispute)
        {
            Result result = Result.Success;

            IDisputeCollection objDisputeColl = NewComponent(m_DISPUTESMoniker, CurrentUser) as IDisputeCollection;

            if (objDisputeColl != null)
            {
                result += objDisputeColl.LoadDisputedLineItem(p_objLineItem.LineItemKey);

                if (result.IsSuccess)
                {
                    if (objDisputeColl.Count > 0)
                    {
                        // Clear runs first, and CopyFrom runs only if Clear succeeded.
                        result += p_objDispute.Clear();

                        if (result.IsSuccess)
                        {
                            result += p_objDispute.CopyFrom(objDisputeColl[0]);
                        }
                    }
                    else
                    {
                        result += objDisputeColl.LoadDisputedBillItem(p_objLineItem.Bill.BillKey);

                        if (result.IsSuccess && objDisputeColl.Count > 0)
                        {
                            result += p_objDispute.Clear();

                            if (result.IsSuccess)
                            {
                                result += p_objDispute.CopyFrom(objDisputeColl[0]);// if there are more than one collection item for disputes considering just the first one.
                            }
                        }
                    }
                }
                else
                {
                    result += new Result(this,
                                         ResultCodesApplet.FAILEDOperation,
                                         ResultSeverity.Error,
                                         "Failed operation while loading Disputed items in LoadDisputedLineItem().");
                }
            }
            else
            {
                result += new Result(this,
                                   ResultCodesApplet.NULLComponent,
                                   ResultSeverity.Error,
                                   "NULL DisputeCollection object in COMPLIST in LoadDisputedLineItem().");
            }

            return (result);
        }

        /// <summary>
        /// Loads the localized strings DisputedFor, On and AssignedTo, each only if the one before
        /// it succeeded. It then adds five labels in a row, reading: disputed for the code, on the
        /// dispute date, assigned to the name, on the assignment date. The code and name are
        /// HTML-encoded and clickable. No parent is set here, so the labels go under whatever
        /// parent the caller last set.
        /// </summary>
        private Result RenderDisputedInfo(DynamicGUI p_objDynamicGUI, IDispute p_objDispute)
        {
            Result result = Result.Success;

            string strDisputedFor = NullDefault.StringDefault;
            result += ServerApplication.Strings.LoadLocalString(ref strDisputedFor, this, "DisputedFor");

            if (result.IsSuccess)
            {
                string strOn = NullDefault.StringDefault;
                result += ServerApplication.Strings.LoadLocalString(ref strOn, this, "On");

                if (result.IsSuccess)
                {
                    string strAssignedTo = NullDefault.StringDefault;
                    result += ServerApplication.Strings.LoadLocalString(ref strAssignedTo, this, "AssignedTo");

                    if (result.IsSuccess)
                    {
                        // Only this first label passes the extra trailing true. Each later label
                        // is added only while the result is still a success.
                        result += p_objDynamicGUI.AddLabel("lblDisputedFor",
                                                           "&nbsp;&nbsp;" + strDisputedFor + "&nbsp;&nbsp;",
                                                           "",
                                                           true,
                                                           DynamicGUI.ControlAlignment.Left,
                                                           true);
                        if (result.IsSuccess)
                        {
                            result += p_objDynamicGUI.AddLabel("lblDisputedCode",
                                                               "<B>" + HttpUtility.HtmlEncode(p_objDispute.DisputeCode) + "</B>",
                                                               "OnClickDisputeCode",
                                                               true,
                                                               DynamicGUI.ControlAlignment.Left);
                        }
                        if (result.IsSuccess)
                        {
                            result += p_objDynamicGUI.AddLabel("lblDisputedOn",
                                                               "&nbsp;" + strOn + " " + p_objDispute.DisputeDateTime.ToShortDateString() + "&nbsp;" + strAssignedTo + "&nbsp;",
                                                               "",
                                                               true,
                                                               DynamicGUI.ControlAlignment.Left);
                        }
                        if (result.IsSuccess)
                        {
                            result += p_objDynamicGUI.AddLabel("lblAssignedToName",
                                                               "<B>" + HttpUtility.HtmlEncode(p_objDispute.AssignedTo.Name) + "</B>",
                                                               "OnClickEmployeeInfoViewer",
                                                               true,
                                                               DynamicGUI.ControlAlignment.Left);
                        }
                        if (result.IsSuccess)
                        {
                            result += p_objDynamicGUI.AddLabel("lblAssignedToDateTime",
                                                               "&nbsp;" + strOn + " " + p_objDispute.AssignedDateTime.ToShortDateString(),
                                                               "",
                                                               true,
                                                               DynamicGUI.ControlAlignment.Left);
                        }
                    }
                }
            }
            return (result);
        }

        #endregion Dispute
    };

}
