/*
 * Backs a billing line-item viewer applet with three groups of helpers: button handlers that open
 * child viewer applets, builders for dynamic UI controls, and data loaders. The data loaders read
 * account and deposit transactions and fill key lists or data-table amount columns. The handlers
 * and loaders share the components held in CompList (the "LineItem" entry, m_DISPUTE and
 * m_LINEITEMS) and the applet state values m_SVLINEITEMKEY, m_SVPENALTYKEYS and
 * m_SVPENALTYTRANSACTIONS. LoadLineItem reads the selected key from state, reloads the line item
 * and, on the summary or line-item tab, stores penalty keys and paged penalty transactions back
 * into state. Almost every method folds outcomes into a Result with += and checks IsSuccess before
 * the next dependent step, so a failure is reported rather than thrown.
 */
#region Namespaces
using System;
using System.Data;
using System.Collections;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.Core.Security;
using Welririx.Core.Reports;

using Welririx.Resources;

using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Security;

using Unit = System.Web.UI.WebControls.Unit;

#endregion

namespace Welririx.Billing
{
    public partial class ManageLineItemInfoviewerApplet : InfoViewerApplet
    {
        #region Private Methods

        #region Events

        /// <summary>
        /// This event being invoked.
        /// </summary>
        /// <returns></returns>
        public Result OnClickDisputeCode()
        {
            // Results are merged with +=, so an error from any step stays in the returned Result,
            // and each IsSuccess check below stops the dependent steps that follow it.
            var objResult = Result.Success;

            // check to see if there is a currently selected line-item...right now
            // this is guaranteed since there is always at least 1 related line
            // item in the parent applet, but we need to get the key anyway.
            var objLineItem = CompList.GetByID("LineItem") as ILineItem;
            if (objLineItem != null)
            {
                // The out argument overwrites this default; a dispute on the line item itself is
                // checked first, and the bill is checked only when the line item has none.
                var bExists = NullDefault.BoolDefault;
                objResult += CheckForLineItemDispute(objLineItem.LineItemKey, out bExists);
                if (objResult.IsSuccess)
                {
                    if (bExists)
                    {
                        // Opens the dispute viewer for the line item, passing its key in the
                        // middle position with zeros on either side; OnDisputeCodeClose re-renders
                        // the page when the child closes.
                        objResult += CallChildApplet(m_DISPUTEINFOVIEWERAPPLETMoniker, new EventDelegate(OnDisputeCodeClose), 0, objLineItem.LineItemKey, 0);
                    }
                    else
                    {
                        // No dispute on the line item, so look one level up at the bill; if the
                        // bill has none either, nothing is opened and the result stays successful.
                        objResult += CheckForBillDispute(objLineItem.Bill.BillKey, out bExists);
                        if (objResult.IsSuccess)
                        {
                            if (bExists)
                            {
                                // Here the bill key goes first and the middle position gets a long
                                // zero, matching the long line-item key passed in that position by
                                // the line-item call above.
                                objResult += CallChildApplet(m_DISPUTEINFOVIEWERAPPLETMoniker, new EventDelegate(OnDisputeCodeClose), objLineItem.Bill.BillKey, (long)0, 0);
                            }
                        }
                    }
                }
            }
            else
            {
                // A missing line item in CompList is reported as a NULLComponent error in the
                // Result instead of throwing.
                const string errStr = "NULL Dispute object in COMPLIST OnClickDisputeCode().";
                objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, errStr);
            }

            return objResult;
        }

        /// <summary>
        /// Opens the employee viewer for the employee assigned to the dispute component in
        /// CompList, and reuses OnDisputeCodeClose so the page is re-rendered when that viewer
        /// closes.
        /// </summary>
        public Result OnClickEmployeeInfoViewer()
        {
            var objResult = Result.Success;

            var objDispute = CompList.GetByID(m_DISPUTE) as IDispute;
            if (objDispute != null)
            {
                objResult += CallChildApplet(m_EMPLOYEEINFOVIEWERAPPLETMoniker, new EventDelegate(OnDisputeCodeClose), objDispute.AssignedTo.EmployeeID);
            }
            else
            {
                const string errStr = "NULL Dispute object in COMPLIST in OnClickEmployeeInfoViewer().";
                objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, errStr);
            }

            return objResult;
        }

        /// <summary>
        /// The values the child applet passes back are ignored; closing any child viewer wired to
        /// this callback just re-renders the page.
        /// </summary>
        public Result OnDisputeCodeClose(params object[] p_objLineItem)
        {
            var objResult = Result.Success;

            // re-render the page with the new selected line-item
            objResult += RenderPage();

            return objResult;
        }

        #endregion

        #region Load Data

        /// <summary>
        /// Clear the line item.
        /// </summary>
        /// <param name="p_LineItem"></param>
        /// <returns></returns>
        private Result ClearLineItem(ILineItem p_LineItem)
        {
            // Wraps the component's Clear call so that its outcome is merged into a Result like
            // every other step in LoadLineItem.
            var objResult = Result.Success;

            objResult += p_LineItem.Clear();

            return objResult;
        }

        #region Adjustment AppliedAmount

        /// <summary>
        /// create the data table
        /// </summary>
        /// <returns>DataTable</returns>
        private System.Data.DataTable CreateDataTable()
        {

            // Builds an empty table with five typed columns: rate code and effective date as
            // strings, full and prorated amounts as decimals, and the rate table setup key as an
            // int.
            var dataTable = new System.Data.DataTable
            {
                Columns =
                {
                    new System.Data.DataColumn("gcRateCode", typeof (string)),
                    new System.Data.DataColumn("gcEffectiveDate", typeof (string)),
                    new System.Data.DataColumn("gcFullAmount", typeof (decimal)),
                    new System.Data.DataColumn("gcProratedAmount", typeof (decimal)),
                    new System.Data.DataColumn("gcRateTableSetupKey", typeof (int))
                }
            };
            return dataTable;
        }


        #endregion Adjustment AppliedAmount

        #endregion

        #region Dynamic UI Methods

        /// <summary>
        /// This method will create a groupArea on the dynamic UI component
        /// </summary>
        /// <param name="p_strGroupAreaID"></param>
        /// <param name="p_strImageName"></param>
        /// <param name="p_strTitle"></param>
        /// <param name="p_iWidth"></param>
        /// <returns>Welririx.UI.Web.Controls.GroupArea</returns>
        private GroupArea CreateDynamicGroupArea(string p_strGroupAreaID, string p_strImageName, string p_strTitle, int p_iWidth)
        {
            // Builds a group area without attaching it to any container, so the caller must add
            // it. Each optional argument equal to its NullDefault value is skipped, which leaves
            // that property at the control's default. The image name is appended to the fixed
            // "Billing/LineItem Infoviewer/" folder.
            var ctlGroupArea = new GroupArea
            {
                ID = p_strGroupAreaID,
                FollowsRightEdge = false,
                FollowsBottomEdge = false,
                LayoutStyle = GroupArea.AutoLayoutStyle.Button
            };


            if (p_strImageName != NullDefault.StringDefault)
                ctlGroupArea.IconUrl = "Billing/LineItem Infoviewer/" + p_strImageName;

            if (p_strTitle != NullDefault.StringDefault)
                ctlGroupArea.Title = p_strTitle;

            if (p_iWidth != NullDefault.IntDefault)
                ctlGroupArea.Width = Unit.Pixel(p_iWidth);

            return ctlGroupArea;
        }

        /// <summary>
        /// This method will create a group area on a dynamic UI control based on input
        /// </summary>
        /// <param name="p_objDynamicGUI"></param>
        /// <param name="p_strGroupAreaID"></param>
        /// <param name="p_strImageName"></param>
        /// <param name="p_strTitle"></param>
        /// <returns>Result</returns>
        private Result CreateDynamicGroupArea(DynamicGUI p_objDynamicGUI, string p_strGroupAreaID,
            string p_strImageName, string p_strTitle)
        {
            // Delegates to the five-argument overload, using the line-item viewer image folder as
            // the icon path prefix.
            return CreateDynamicGroupArea(p_objDynamicGUI, p_strGroupAreaID, "Billing/LineItem Infoviewer/",
                p_strImageName, p_strTitle);
        }

        private Result CreateDynamicGroupArea(DynamicGUI p_objDynamicGUI, string p_strGroupAreaID,
            string imgPath, string p_strImageName, string p_strTitle)
        {
            var objResult = Result.Success;
            // Unlike the standalone builder above, this one sets Expands to true and adds the
            // group area to the dynamic GUI itself, so the caller only sees the Result.
            var ctlGroupArea = new GroupArea
            {
                ID = p_strGroupAreaID,
                FollowsRightEdge = false,
                FollowsBottomEdge = false,
                Expands = true,
                LayoutStyle = GroupArea.AutoLayoutStyle.Button
            };


            // The icon is the folder prefix followed by the file name; a NullDefault image name
            // leaves the group area without an icon.
            if (p_strImageName != NullDefault.StringDefault)
            {
                ctlGroupArea.IconUrl = imgPath + p_strImageName;
            }

            if (p_strTitle != NullDefault.StringDefault)
            {
                ctlGroupArea.Title = p_strTitle;
            }

            // The Result of adding the group area to the dynamic GUI is the only possible failure
            // this method reports.
            objResult += p_objDynamicGUI.AddGroupArea(ctlGroupArea);

            return objResult;
        }

        /// <summary>
        /// This method will create a template control with a label
        /// </summary>
        /// <param name="p_iTemplateWidth"></param>
        /// <param name="p_strTemplateID"></param>
        /// <param name="p_strLabelValue"></param>
        private Result CreateDynamicTemplate(DynamicGUI p_objDynamicGUI, int p_iTemplateWidth, string p_strTemplateID, string p_strLabelValue)
        {
            // The template and its label share one ID suffix, with the prefixes "tt" and "lbl", so
            // a suffix of "Total" yields the controls "ttTotal" and "lblTotal".
            var objResult = Result.Success;

            // create the Template
            objResult += p_objDynamicGUI.AddTextTemplate("tt" + p_strTemplateID, "{0}", p_iTemplateWidth, true);

            // set the new label as a child of the template
            p_objDynamicGUI.SetParent("tt" + p_strTemplateID);
            // SetParent must run before AddLabel so that the label is nested inside the new
            // template; the two non-breaking spaces indent the label text.
            objResult += p_objDynamicGUI.AddLabel("lbl" + p_strTemplateID, "&nbsp;&nbsp;" + p_strLabelValue, "", true,
                DynamicGUI.ControlAlignment.Right, false);

            return objResult;
        }

        /// <summary>
        /// This method will create a template control with a label
        /// </summary>
        /// <param name="p_iTemplateWidth"></param>
        /// <param name="p_strTemplateID"></param>
        /// <param name="p_strLabelValue"></param>
        private Result CreateDynamicTemplateWithToolTip(DynamicGUI p_objDynamicGUI, int p_iTemplateWidth, string p_strTemplateID, string p_strLabelValue, string p_strToolTip)
        {
            // Same template-and-label pair as CreateDynamicTemplate, except that the label gets a
            // tooltip and a width of its own.
            var objResult = Result.Success;

            // create the Template
            objResult += p_objDynamicGUI.AddTextTemplate("tt" + p_strTemplateID, "{0}", p_iTemplateWidth, true);

            // set the new label as a child of the template
            p_objDynamicGUI.SetParent("tt" + p_strTemplateID);
            // The label is 25 pixels narrower than its template; for example, a template width of
            // 200 gives a label width of 175.
            objResult += p_objDynamicGUI.AddLabel("lbl" + p_strTemplateID, "&nbsp;&nbsp;" + p_strLabelValue, "", true,
                DynamicGUI.ControlAlignment.Right, false, p_iTemplateWidth - 25, p_strToolTip);

            return objResult;
        }

        /// <summary>
        /// This method will create an EditBox in the GUI based on the parameters passed in
        /// </summary>
        /// <param name="p_strID"></param>
        /// <param name="p_bIsEnabled"></param>
        /// <param name="p_iLabelOffSet"></param>
        /// <param name="p_strLabelText"></param>
        /// <param name="p_iWidth"></param>
        /// <param name="p_oTextValue"></param>
        /// <param name="p_strLabelTip"></param>
        /// <param name="p_ebFormat"></param>
        /// <param name="p_iDecimalPlaces"></param>
        /// <returns>EditBox</returns>
        private EditBox CreateEditBox(string p_strID,
            bool p_bIsEnabled, int p_iLabelOffSet, string p_strLabelText, int p_iWidth,
            object p_oTextValue, string p_strLabelTip,
            EditBox.TextFormats p_ebFormat, short p_iDecimalPlaces)
        {
            // The label offset is applied as pixels, while the width is assigned as the plain int
            // that was passed in.
            var ctlEditBox = new EditBox
            {
                ID = p_strID,
                Enabled = p_bIsEnabled,
                LabelOffset = Unit.Pixel(p_iLabelOffSet),
                LabelText = p_strLabelText,
                Width = p_iWidth,
                LabelTip = p_strLabelTip,
                FormatType = p_ebFormat,
                DecimalPlaces = p_iDecimalPlaces
            };

            // Starts from the NullDefault string, so a Date box whose value equals the NullDefault
            // date is shown with that default text.
            var strTemp = NullDefault.StringDefault;
            if (p_ebFormat == EditBox.TextFormats.Date)
            {
                // since we know the value is a DateTime...we 
                // can not null check it like it should be
                DateTime dtTemp = (DateTime)p_oTextValue;
                if (dtTemp != NullDefault.DateTimeDefault)
                {
                    // ToShortDateString formats the date using the current culture.
                    strTemp = dtTemp.ToShortDateString();
                }
            }
            else
            {
                // Every format other than Date converts the value to text through Converter.
                strTemp = Converter.CastToString(p_oTextValue);
            }

            ctlEditBox.Text = strTemp;

            return ctlEditBox;
        }

        /// <summary>
        /// This method will create an EditBox with a plain text format and no decimal places
        /// </summary>
        /// <returns>EditBox</returns>
        private EditBox CreateEditBox(string p_strID,
            bool p_bIsEnabled, int p_iLabelOffSet, string p_strLabelText, int p_iWidth,
            object p_oTextValue, string p_strLabelTip)
        {
            // Plain-text overload: it uses the None format with zero decimal places.
            return CreateEditBox(p_strID, p_bIsEnabled, p_iLabelOffSet, p_strLabelText, p_iWidth,
                p_oTextValue, p_strLabelTip, EditBox.TextFormats.None, 0);
        }

        /// <summary>
        /// Creates a new HTML Label
        /// </summary>
        /// <param name="p_strID"></param>
        /// <param name="p_strText"></param>
        /// <param name="p_strInfoViewer"></param>
        /// <param name="p_iWidth"></param>
        /// <returns>Welririx.UI.Web.Controls.Label</returns>
        private Welririx.UI.Web.Controls.Label CreateLabel(string p_strID, string p_strText,
            string p_strInfoViewer, int p_iWidth)
        {
            // The text is set with SetInnerHtml enabled, and the label is linked to the given
            // info-viewer name.
            var ctlLabel = new Welririx.UI.Web.Controls.Label
            {
                ID = p_strID,
                Text = p_strText,
                SetInnerHtml = true,
                Width = p_iWidth,
                InfoViewer = p_strInfoViewer
            };

            return ctlLabel;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This method will check, on a given bill, if there are any active
        /// disputes present.
        /// </summary>
        /// <param name="p_iBillKey"></param>
        /// <param name="p_bDisputed"></param>
        /// <returns>Result</returns>
        private Result CheckForBillDispute(int p_iBillKey, out bool p_bDisputed)
        {
            var objResult = Result.Success;

            // The out flag is assigned before any work is done, so callers always receive a value,
            // even on the error paths.
            p_bDisputed = NullDefault.BoolDefault;

            // A fresh dispute collection is created for each call; after a successful load, any
            // row at all (Count greater than zero) marks the bill as disputed.
            var objDisputes = ServerApplication.NewComponent(m_DISPUTESMoniker, base.CurrentUser) as IDisputeCollection;
            if (objDisputes != null)
            {
                objResult += objDisputes.LoadDisputedBillItem(p_iBillKey);
                if (objResult.IsSuccess)
                {
                    if (objDisputes.Count > 0)
                    {
                        p_bDisputed = true;
                    }
                }
                else
                {
                    // A failed load already leaves an error in the Result; this adds a second,
                    // more specific FAILEDOperation entry on top of it.
                    const string errStr = "Failed operation Load Disputed Bill Item in CheckForBillDispute().";
                    objResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, errStr);
                }
            }
            else
            {
                const string errStr = "NULL DisputeCollection object in CheckForBillDispute().";
                objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, errStr);
            }
            return objResult;
        }

        /// <summary>
        /// To retrieve the Adjustment Key
        /// </summary>
        /// <param name="p_objAccountTransactions"></param>
        /// <param name="p_arrAdjustmentKey"></param>
        /// <returns></returns>
        private Result GetAdjustmentKey(IAccountTransactionCollection p_objAccountTransactions, out ArrayList p_arrAdjustmentKey)
        {
            // Collects each distinct adjustment key in first-seen order. ArrayList.Contains
            // compares boxed values with Equals, so equal keys are counted once; for example, keys
            // 5, 5 and 8 give [5, 8].
            var objResult = Result.Success;
            p_arrAdjustmentKey = new ArrayList();

            try
            {
                foreach (IAccountTransaction objAccountTransaction in p_objAccountTransactions)
                {
                    if (!p_arrAdjustmentKey.Contains(objAccountTransaction.Adjustment.AdjustmentKey))
                    {
                        p_arrAdjustmentKey.Add(objAccountTransaction.Adjustment.AdjustmentKey);
                    }
                }
            }
            catch (Exception objException)
            {
                // An exception ends the scan, and the list keeps whatever keys were gathered
                // before it; the error is returned in the Result.
                objResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, objException.Message);
            }

            return objResult;
        }

        /// <summary>
        /// This method will get AppliedAmount against AdjustmentKey and PayKey 1
        /// </summary>
        /// <param name="p_objAccountTransactions"></param>
        /// <param name="p_dTableAdjustment"></param>
        /// <param name="p_strLineItemType"></param>
        /// <returns>Result</returns>
        private Result GetAppliedAmountAgainstAdjustment(IAccountTransactionCollection p_objAccountTransactions, System.Data.DataTable p_dTableAdjustment, string p_strLineItemType)
        {
            // Adds amounts into the rows of the adjustment table for transactions whose PaymentKey
            // is 1. Once the Result holds a failure, the remaining transactions are skipped. Every
            // matched row must already hold a non-null decimal in the target column, because the
            // (decimal) casts throw on DBNull.
            var objResult = Result.Success;
            var decAmount = default(decimal);

            foreach (IAccountTransaction objAccountTransaction in p_objAccountTransactions)
            {
                if (objResult.IsSuccess && objAccountTransaction.Payment.PaymentKey == 1)
                {
                    foreach (DataRow dr in p_dTableAdjustment.Rows)
                    {
                        // The match uses boxed Equals, so the gcAdjustmentKey column must store
                        // the same CLR type as AdjustmentKey; an int column never equals a long
                        // key.
                        if (dr["gcAdjustmentKey"].Equals(objAccountTransaction.Adjustment.AdjustmentKey))
                        {
                            if (p_strLineItemType.Equals("CreditAdjustmentType"))
                            {
                                // For credit-adjustment line items, only debit transactions
                                // contribute, and each adds the applied amount looked up for its
                                // adjustment key.
                                if (objAccountTransaction.TransactionType == TransactionType.Debit)
                                {
                                    objResult += objAccountTransaction.GetAppliedAmount(objAccountTransaction.Adjustment.AdjustmentKey, ref decAmount);
                                    if (objResult.IsSuccess && decAmount != NullDefault.DecimalDefault)
                                    {
                                        // After the first row is updated, the row scan stops. For
                                        // example, two debit transactions on key 7 with applied
                                        // amounts of 10 and 5 raise that row's gcAppliedAmount by
                                        // 15; if the lookup returns the NullDefault amount, the
                                        // scan continues to the next row instead.
                                        dr["gcAppliedAmount"] = (decimal)dr["gcAppliedAmount"] + decAmount;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                if (dr["gcAdjustmentKey"].Equals(objAccountTransaction.Adjustment.AdjustmentKey))
                                {
                                    // For other line item types, the transaction's own Amount is
                                    // added to gcAppliedAdjustmentAmount, and the break stops the
                                    // scan at the first matching row.
                                    dr["gcAppliedAdjustmentAmount"] = (Decimal)dr["gcAppliedAdjustmentAmount"] +
                                                                      objAccountTransaction.Amount;
                                }
                                break;
                            }
                        }
                    }
                }
            }

            // AcceptChanges commits the edited values so the rows are marked unchanged rather than
            // modified.
            p_dTableAdjustment.AcceptChanges();
            return objResult;
        }

        /// <summary>
        /// This method will get Other amount against AdjustmentKey and PayKey 1
        /// </summary>
        /// <param name="accountTransactions"></param>
        /// <param name="tableAdjustment"></param>
        /// <param name="lineItemType"></param>
        /// <returns>Result</returns>
        private Result GetOtherAmountAgainstAdjustment(IAccountTransactionCollection accountTransactions, System.Data.DataTable tableAdjustment, string lineItemType)
        {

            // Mirrors the credit branch of GetAppliedAmountAgainstAdjustment, but reads each
            // transaction's other amount into gcOtherAmount. Line item types other than
            // "CreditAdjustmentType" leave the table untouched.
            var result = Result.Success;
            var decAmount = default(decimal);

            foreach (IAccountTransaction accountTransaction in accountTransactions)
            {
                if (result.IsSuccess && accountTransaction.Payment.PaymentKey == 1)
                {
                    foreach (System.Data.DataRow dr in tableAdjustment.Rows)
                    {
                        // All three conditions must hold for a row: the adjustment key matches
                        // under boxed Equals, the line item is a credit adjustment, and the
                        // transaction is a debit.
                        if (dr["gcAdjustmentKey"].Equals(accountTransaction.Adjustment.AdjustmentKey) &&
                            lineItemType.Equals("CreditAdjustmentType") &&
                            accountTransaction.TransactionType == TransactionType.Debit)
                        {
                            result += accountTransaction.GetOtherAmountForAdjustments(accountTransaction.Adjustment.AdjustmentKey, ref decAmount);
                            if (result.IsSuccess && decAmount != NullDefault.DecimalDefault)
                            {
                                // The other amount is added to the first matching row and the scan
                                // stops there; a NullDefault amount leaves the row unchanged and
                                // the scan continues.
                                dr["gcOtherAmount"] = (decimal)dr["gcOtherAmount"] + decAmount;
                                break;
                            }
                        }
                    }
                }
            }

            tableAdjustment.AcceptChanges();
            return result;
        }

        /// <summary>
        /// To get the AppliedAmount against PayKey
        /// </summary>
        /// <param name="p_objAccountTransactions"></param>
        /// <param name="p_dtPayments"></param>
        /// <returns></returns>
        private Result GetAppliedAmountAgainstPayment(IAccountTransactionCollection p_objAccountTransactions, System.Data.DataTable p_dtPayments)
        {
            // Only transactions with a PaymentKey above 1 are counted, which is the opposite of
            // the PaymentKey == 1 filter used by the adjustment methods. Each one adds its Amount
            // to the first row whose gcPayKey equals the key, and transactions with no matching
            // row are ignored. For example, amounts of 20 and 30 on pay key 4 raise that row's
            // gcAppliedAmount by 50.
            var objResult = Result.Success;

            try
            {
                foreach (IAccountTransaction objAccountTransaction in p_objAccountTransactions)
                {
                    if (objAccountTransaction.Payment.PaymentKey > 1)
                    {
                        foreach (DataRow row in p_dtPayments.Rows)
                        {
                            if (row["gcPayKey"].Equals(objAccountTransaction.Payment.PaymentKey))
                            {
                                row["gcAppliedAmount"] = (decimal)row["gcAppliedAmount"] + objAccountTransaction.Amount;
                                break;
                            }
                        }
                    }
                }

                // AcceptChanges sits inside the try, so an exception during the scan leaves the
                // earlier edits uncommitted and returns FAILEDOperation.
                p_dtPayments.AcceptChanges();
            }
            catch (Exception objException)
            {
                objResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, objException.Message);
            }
            return objResult;
        }

        /// <summary>
        /// To retrieve the PayKey And AdjustmentKey from Line Item Information Viewer
        /// </summary>
        /// <param name="p_referencedCreditAccountTransactions"></param>
        /// <param name="p_payKeys"></param>
        /// <param name="p_adjustmentKeys"></param>
        /// <param name="p_depositAdjustmentKeys"></param>
        /// <returns></returns>
        private Result GetPayKeyAndAdjustmentKey(IAccountTransactionCollection p_referencedCreditAccountTransactions, out ArrayList p_payKeys, out ArrayList p_adjustmentKeys, out ArrayList p_depositAdjustmentKeys)
        {
            // Reads the line item from CompList. If that entry is missing, the first foreach
            // throws NullReferenceException, which the catch below turns into a FAILEDOperation
            // result.
            var objResult = Result.Success;
            var objLineItem = CompList.GetByID("LineItem") as ILineItem;

            p_payKeys = new ArrayList();
            p_adjustmentKeys = new ArrayList();

            // Internal list of distinct reference transaction numbers; it is used only to load the
            // referenced transactions below.
            var referencedCreditTranKeys = new ArrayList();
            p_depositAdjustmentKeys = new ArrayList();

            try
            {
                foreach (IAccountTransaction objAccountTransaction in objLineItem.AccountTransactions)
                {
                    // Pay keys above 1 are gathered without duplicates; deposit transactions add
                    // to the same list further down.
                    if (!p_payKeys.Contains(objAccountTransaction.Payment.PaymentKey) && objAccountTransaction.Payment.PaymentKey > 1)
                    {
                        p_payKeys.Add(objAccountTransaction.Payment.PaymentKey);
                    }
                    if (!referencedCreditTranKeys.Contains(objAccountTransaction.ReferenceTransaction.TransactionNumber))
                    {
                        // Takes credit transactions whose designator is Applied or Balance. Only
                        // those that reference a transaction numbered above 1 and carry PaymentKey
                        // 1 contribute their reference number.
                        if ((objAccountTransaction.TransactionDesignator == TransactionDesignator.Applied
                                && objAccountTransaction.TransactionType == TransactionType.Credit)
                            || (objAccountTransaction.TransactionDesignator == TransactionDesignator.Balance
                                && objAccountTransaction.TransactionType == TransactionType.Credit))
                        {
                            if (objAccountTransaction.ReferenceTransaction.TransactionNumber > 1
                                && objAccountTransaction.Payment.PaymentKey == 1)
                            {
                                referencedCreditTranKeys.Add(objAccountTransaction.ReferenceTransaction.TransactionNumber);
                            }
                        }
                    }
                }
                // The referenced transactions are loaded only when at least one reference number
                // was collected beyond the NullDefault count.
                if (referencedCreditTranKeys.Count > NullDefault.IntDefault)
                {
                    // The load fills the collection the caller passed in, so the caller receives
                    // those transactions as well as the distinct adjustment keys drawn from them.
                    objResult += p_referencedCreditAccountTransactions.LoadBillTransactionsForAdjustment(referencedCreditTranKeys);
                    if (objResult.IsSuccess)
                    {
                        foreach (IAccountTransaction objAccountTransaction in p_referencedCreditAccountTransactions)
                        {
                            if (!p_adjustmentKeys.Contains(objAccountTransaction.Adjustment.AdjustmentKey))
                            {
                                p_adjustmentKeys.Add(objAccountTransaction.Adjustment.AdjustmentKey);
                            }
                        }
                    }
                }


                // Deposit transactions contribute pay keys above 1 and, without any filter, each
                // distinct deposit adjustment key.
                foreach (IDepositTransaction objDepositTransaction in objLineItem.DepositTransactions)
                {
                    if (!p_payKeys.Contains(objDepositTransaction.Payment.PaymentKey) && objDepositTransaction.Payment.PaymentKey > 1)
                    {
                        p_payKeys.Add(objDepositTransaction.Payment.PaymentKey);
                    }
                    if (!p_depositAdjustmentKeys.Contains(objDepositTransaction.DepositAdjustment.DepositAdjustmentKey))
                    {
                        p_depositAdjustmentKeys.Add(objDepositTransaction.DepositAdjustment.DepositAdjustmentKey);
                    }
                }
            }
            catch (Exception objException)
            {
                objResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, objException.Message);
            }

            return objResult;
        }

        /// <summary>
        /// Get int version of the state value.
        /// </summary> 
        /// <param name="p_objValue"></param> 
        private long GetIntSessionValue(object p_objValue)
        {
            // Despite the method's name it returns a long; a null state value yields
            // NullDefault.LongDefault instead of going through Converter.
            long returnVal = NullDefault.LongDefault;

            if (p_objValue != null)
            {
                returnVal = Converter.CastToLong(p_objValue);
            }
            return returnVal;
        }


        /// <summary>
        /// This method will load the penalty transactions for a penalty Line Item.
        /// </summary>
        /// <param name="p_objLineItem"></param>
        /// <returns></returns>
        private Result GetLineItemBalances(ILineItem p_objLineItem)
        {
            // Only line items whose setup type is Penalty pass this test, and every other type
            // returns success without touching state.
            var objResult = Result.Success;

            if (p_objLineItem.LineItemSetup.TypeIndicator != LineItemSetupTypeIndicator.Arrears
                && p_objLineItem.LineItemSetup.TypeIndicator != LineItemSetupTypeIndicator.CompositeWithArrears
                && p_objLineItem.LineItemSetup.TypeIndicator != LineItemSetupTypeIndicator.Interest
                && p_objLineItem.LineItemSetup.TypeIndicator == LineItemSetupTypeIndicator.Penalty)
            {
                var arrPenaltyKeys = new System.Collections.ArrayList();
                // If the component cannot be created, the penalty state values are left as they
                // were and a NULLComponent error is returned.
                var accountTransactions = NewComponent(m_ACCOUNTTRANSACTIONSMoniker, CurrentUser) as IAccountTransactionCollection;
                if (accountTransactions != null)
                {
                    // The keys state is cleared and then saved even when GetPenaltyKey fails, so
                    // it always holds whatever that call put into the list.
                    ClearStateValue(m_SVPENALTYKEYS);

                    objResult += GetPenaltyKey(p_objLineItem.Bill.BillKey, p_objLineItem.LineItemSetup.LineItemSetupKey, arrPenaltyKeys);
                    SaveStateValue(m_SVPENALTYKEYS, arrPenaltyKeys);
                    if (objResult.IsSuccess)
                    {
                        var arrLineItemKeys = new ArrayList();
                        // The transactions state is cleared first, so a pager from a previously
                        // viewed line item never survives; it is saved again only when line item
                        // keys were found and the load succeeds.
                        ClearStateValue(m_SVPENALTYTRANSACTIONS);

                        objResult += GetPenalizeLineItemKeys(arrPenaltyKeys, p_objLineItem.Bill.BillRun.BillRunKey,
                            p_objLineItem.Bill.Account.AccountKey, arrLineItemKeys);
                        if (objResult.IsSuccess)
                        {
                            if (arrLineItemKeys.Count > 0)
                            {
                                DataSetPager dtsPageTransactions = null;

                                // The pager is filled by ref with the penalty transactions for the
                                // found line item keys and the bill's account.
                                objResult += accountTransactions.LoadTransactionsForPenalty(arrLineItemKeys,
                                    p_objLineItem.Bill.Account.AccountKey, ref dtsPageTransactions);
                                if (objResult.IsSuccess)
                                {
                                    SaveStateValue(m_SVPENALTYTRANSACTIONS, dtsPageTransactions);
                                }
                            }
                        }
                        else
                        {
                            // A failure to get the penalized line item keys adds a FAILEDLoad
                            // error; a failure from GetPenaltyKey instead skips this whole block
                            // without adding one.
                            objResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                "Load failed on LineItem Penalty Collection object in GetLineItemBalances()");
                        }
                    }
                }
                else
                {
                    objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                        "Null AccountTransactionCollection object in GetLineItemBalances()");
                }
            }
            return objResult;
        }

        /// <summary>
        /// Collects distinct one-off charge keys, leaving out key 1. A collection whose count
        /// equals NullDefault.IntDefault is loaded first, and the result of that load is not
        /// checked before the scan.
        /// </summary>
        private Result GetOneoffChargeKey(IAccountTransactionCollection accountTransactions, out System.Collections.ArrayList oneoffChargeKey)
        {
            var result = Result.Success;
            oneoffChargeKey = new System.Collections.ArrayList();

            try
            {
                if (accountTransactions.Count == NullDefault.IntDefault)
                {
                    result += accountTransactions.Load();
                }

                foreach (IAccountTransaction accountTransaction in  accountTransactions)
                {
                    if (accountTransaction.OneoffCharge.OneoffChargeKey != 1 &&
                        !oneoffChargeKey.Contains(accountTransaction.OneoffCharge.OneoffChargeKey))
                    {
                        oneoffChargeKey.Add(accountTransaction.OneoffCharge.OneoffChargeKey);
                    }
                }
            }
            catch (Exception exception)
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, exception.Message);
            }

            return result;
        }

        /// <summary>
        /// Get string version of the state value.
        /// </summary> 
        /// <param name="p_objValue"></param> 
        private string GetStringSessionValue(object p_objValue)
        {
            // A null state value returns the NullDefault string; any other value is converted
            // through Converter.
            string returnVal = NullDefault.StringDefault;

            if (p_objValue != null)
            {
                returnVal = Converter.CastToString(p_objValue);
            }
            return returnVal;
        }

        /// <summary>
        /// This method will load the passed in component with the 
        /// LineItem that is currently selected from the parent applet.
        /// </summary>
        /// <param name="p_objLineItem"></param>
        /// <returns>Result</returns>
        private Result LoadLineItem(ILineItem p_objLineItem, string p_strCurrentTab)
        {
            // Clears the line item component, sets its key from the m_SVLINEITEMKEY state value
            // and reloads it. LoadByKey takes no arguments, so the key must be assigned before it
            // is called; a missing state value leaves the key at NullDefault.LongDefault.
            var objResult = Result.Success;

            objResult += ClearLineItem(p_objLineItem);
            if (objResult.IsSuccess)
            {
                // set the key of the LineItemBase we're loading.
                var tempVal = GetStateValue(m_SVLINEITEMKEY);
                p_objLineItem.LineItemKey = GetIntSessionValue(tempVal);

                objResult += p_objLineItem.LoadByKey();
            }
            if (objResult.IsSuccess)
            {
                // Penalty balances are loaded only for the summary tab or the "LineItem" tab, and
                // only after the line item itself loaded successfully.
                if (p_strCurrentTab.Equals(m_TABSUMMARYPAGE) || p_strCurrentTab.Equals("LineItem"))
                {
                    objResult += GetLineItemBalances(p_objLineItem);
                }
            }

            return objResult;
        }

        /// <summary>
        /// This method will populate the linked LineItems grid.  This list 
        /// contain any discounts or surcharge in the case of FeeTermination
        /// and ProratedAmount LIs
        /// </summary>
        /// <param name="p_objLineItem"></param>
        /// <returns></returns>
        private Result PopulateLinkedLIsGrid(ILineItem p_objLineItem)
        {
            // Loads, into the m_LINEITEMS collection in CompList, the line items linked to this
            // one through its bill type, bill and setup key; a missing collection returns a
            // NULLComponent error instead.
            var objResult = Result.Success;
            var objLineItems = CompList.GetByID(m_LINEITEMS) as ILineItemCollection;

            if (objLineItems != null)
            {
                // check the case that this LineItem is a SetOffTermination
                if (p_objLineItem.LineItemSetup.OneOffTypeIndicator == LineItemSetupOneOffOption.True)
                {
                    // since it the SetOffTermination...we need to change the 
                    // title from Surcharge to Discount
                    var grdSurcharges = this.FindControl("grdSurcharge") as Welririx.UI.Web.Controls.Grid;
                    // One-off line items retitle the "grdSurcharge" grid to "Discount"; if that
                    // grid is not found, the title is left as it is and loading continues.
                    if (grdSurcharges != null) grdSurcharges.Title = "Discount";
                }

                // call load LineItem to get the list of LI's to populate the grid
                objResult += objLineItems.LoadLinkedLineItem(p_objLineItem.Bill.BillType.BillTypeKey, p_objLineItem.Bill.BillKey,
                    p_objLineItem.LineItemSetup.LineItemSetupKey);
            }
            else
            {
                const string errStr = "NULL LineItem Collection Component in PopulateLinkedLIsGrid().";
                objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, errStr);
            }
            return objResult;
        }
        #endregion

        #endregion
    }
}
