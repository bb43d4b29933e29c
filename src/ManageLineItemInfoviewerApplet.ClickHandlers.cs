namespace Welririx.Billing
{
	#region	Using namespaces
	using System;
	using System.Data;
	using System.Runtime.InteropServices;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	
	using Welririx;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;
	using Welririx.Core.Data.Paging;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Events;
	using Welririx.CDR;
	using Welririx.CDR.BusinessLicense;
	using Welririx.CDR.Building;
	using Welririx.CDR.CodeEnforcement;
	using Welririx.CDR.Planning;
	using Welririx.CDR.Project;
	using Welririx.CDR.TradeLicense;
	using Welririx.CDR.Use;

	#endregion
	
	/// <summary>
	/// This class is the controller for LineItemInfoviewerApplet applet
	/// </summary>
	public partial class ManageLineItemInfoviewerApplet : Welririx.UI.Web.InfoViewerApplet
	{
		#region Private Methods

		/// <summary>
		/// Populate the datatable
		/// </summary>
        private Result PopulateTransactionsGrid(ref DataTablePager dtData)
        {
		    Result result = Result.Success;

            // Get the session state
            object stateValue = this.GetStateValue(m_SVLINEITEMKEY);
            // The line item key comes from page state, not from the request. This method reads
            // whatever item the screen was last set to.
            long lineItemKey = GetIntSessionValue(stateValue);

            DBOperativeCollection operativeKeyCollection = new DBOperativeCollection();
            DBOperativeCollection operativeCollection = new DBOperativeCollection();
            ILineItem lineItem = (ILineItem)ServerApplication.NewComponent(m_LINEITEMMoniker, this.CurrentUser);
            DBOperativeCollection operativeDateCollection = new DBOperativeCollection();

            lineItem.LineItemKey = lineItemKey;
			// The loaded item is needed only for its DepositTransactions count. That count picks
			// which transaction table is queried.
			lineItem.LoadByKey();

            // set to null
            dtData = null;

            // we will need to fill dtData
            DataSetPager pager = null;
			CDBSchema schema = null;

			// get schema
			SchemaLoader loader = ServerApplication.GetSchemaLoader(this.CurrentUser.GetProvider());

            // Check for transactions
            if (lineItem.DepositTransactions.Count > 0)
            {
                // Set up for deposit transactions
                operativeCollection.Add(new IDOperativeByCommonID("Billing","DepositTransaction.DepositTransactionNumber"));
				operativeCollection.Add(new IDOperativeByCommonID("Billing","DepositTransaction.TransactionAmount"));
				operativeCollection.Add(new IDOperativeByCommonID("Billing","DepositTransaction.TransactionBy.Contact.Identity.FirstName"));
				operativeCollection.Add(new IDOperativeByCommonID("Billing","DepositTransaction.TransactionBy.Contact.Identity.LastName"));
				operativeCollection.Add(new IDOperativeByCommonID("Billing","DepositTransaction.TransactionDateTime"));
				operativeCollection.Add(new IDOperativeByCommonID("Billing","DepositTransaction.TransactionType"));
				operativeCollection.Add(new IDOperativeByCommonID("Billing","DepositTransaction.TransactionDesignator"));

				operativeKeyCollection.Add(new IDOperativeByCommonID("Billing","DepositTransaction.LineItem.LineItemKey", ComparisonOperator.Equals, lineItemKey));
				operativeDateCollection.Add(new IDOperativeByCommonID("Billing","DepositTransaction.TransactionDateTime",OrderByDirection.Descending));

				loader.GenerateSchemaByCommonID("Billing","DepositTransaction",ref schema);
				loader.AddToSchemaByCommonID("Billing","DepositTransaction.TransactionBy.Contact.Identity",ref schema);
				loader.AddToSchemaByCommonID("Billing","DepositTransaction.LineItem",ref schema);
            }
            else
            {
                // prepare what to get
                operativeCollection.Add(new IDOperativeByCommonID("Billing", "AccountTransaction.TransactionNumber"));
				operativeCollection.Add(new IDOperativeByCommonID("Billing","AccountTransaction.Amount"));
				operativeCollection.Add(new IDOperativeByCommonID("Billing","AccountTransaction.TransactionBy.Contact.Identity.FirstName"));
				operativeCollection.Add(new IDOperativeByCommonID("Billing","AccountTransaction.TransactionBy.Contact.Identity.LastName"));
				operativeCollection.Add(new IDOperativeByCommonID("Billing","AccountTransaction.TransactionDateTime"));
				operativeCollection.Add(new IDOperativeByCommonID("Billing","AccountTransaction.TransactionType"));
				operativeCollection.Add(new IDOperativeByCommonID("Billing","AccountTransaction.TransactionDesignator"));

				operativeKeyCollection.Add(new IDOperativeByCommonID("Billing","AccountTransaction.LineItem.LineItemKey", ComparisonOperator.Equals, lineItemKey));
				operativeDateCollection.Add(new IDOperativeByCommonID("Billing","AccountTransaction.TransactionDateTime",OrderByDirection.Descending));

				loader.GenerateSchemaByCommonID("Billing","AccountTransaction",ref schema);
				loader.AddToSchemaByCommonID("Billing","AccountTransaction.TransactionBy.Contact.Identity",ref schema);
				loader.AddToSchemaByCommonID("Billing","AccountTransaction.LineItem",ref schema);
            }

			DataSource dalSource = new DataSource();
			dalSource.Init(schema, this.CurrentUser.GetProvider());
			// MaxRecords is set to 0 before the select runs, so this call applies no row limit of
			// its own.
			dalSource.MaxRecords = 0;

			// The three collections passed here are the selected columns, the filter on this line
			// item's key, and newest-first ordering by transaction date.
			result += dalSource.Select_AsSingleTable(operativeCollection, operativeKeyCollection, operativeDateCollection,ref pager);

			// recieves tables
			if(pager.Tables.Count>0)
			{
				// Only the first returned table is used. If no table comes back, dtData stays
				// null, and the column steps below depend on it having been set.
				dtData = pager.Tables[0];

			}

			// The same DepositTransactions test as the query branch above decides whether the
			// deposit column names need renaming. Both checks must stay in step, or the grid will
			// look for columns that were never selected.
			if(lineItem.DepositTransactions.Count>0)
			{
				// Deposit rows come back with their own column names. Renaming them to TRANNO and
				// TRANDATE lets one grid layout show both deposit and account transactions.
				dtData.Columns["DEPTRANNO"].ColumnName = "TRANNO";
				dtData.Columns["TRANDTTM"].ColumnName = "TRANDATE";
			}

			//Add Name as a new column
			dtData.Columns.Add(new DataColumn("EMPLOYEENAME", typeof(string)));
			dtData.Columns.Add(new DataColumn("TRANDES", typeof(string)));
			dtData.Columns.Add(new DataColumn("TRANTYPE", typeof(string)));

			// we need to put the name together
			foreach(DataRow row in dtData.Rows) 
			{
				//put the name together
				row["EMPLOYEENAME"] = row["NAMEFIRST"].ToString() + " "+row["NAMELAST"].ToString();
				// The stored designator is read as an integer and cast to the enum. Values with no
				// case in ConvertDesignatorToString show as an empty string.
				row["TRANDES"] = ConvertDesignatorToString((TransactionDesignator)Converter.CastToInt(row["TRANSACTIONDESIGNATOR"]));
				// The same applies to transaction type: a value with no case in
				// ConvertTypeToString shows as an empty string.
				row["TRANTYPE"] = ConvertTypeToString((TransactionType)Converter.CastToInt(row["TRANSACTIONTYPE"]));
			}

            return result;
        }
		
		/// <summary>
		/// Convert the given designator to a string
		/// </summary>
		/// <param name="p_eDesignator">The designator</param>
		/// <returns>The formatted string</returns>
		private string ConvertDesignatorToString(TransactionDesignator p_eDesignator)
		{
			// Designators not listed in the switch return this empty string, so the grid cell is
			// left blank.
			string des = "";

			switch(p_eDesignator)
			{
				case TransactionDesignator.Account:
					des="Account";
					break;

				case TransactionDesignator.BudgetBillingSettle:
					des="Budget Billing Settle";
					break;

				case TransactionDesignator.Deposit:
					des="Deposit";
					break;
				
				case TransactionDesignator.Discount:
					des="Discount";
					break;

				case TransactionDesignator.Interest:
					des="Interest";
					break;
				
				case TransactionDesignator.Overpay:
					des="Overpay";
					break;

				case TransactionDesignator.PaymentResolution:
					des="Payment Resolution";
					break;

				case TransactionDesignator.Penalty:
					des="Penalty";
					break;

				case TransactionDesignator.PenaltyInterest:
					des="Penalty Interest";
					break;

				case TransactionDesignator.Principal:
					des="Principal";
					break;

				case TransactionDesignator.Surcharge:
					des="Surcharge";
					break;

			}

			return des;
		}

		/// <summary>
		/// Convert the designator type to string
		/// </summary>
		/// <param name="p_eTranType">Transaction Designator type</param>
		/// <returns>String representation of the type</returns>
		private string ConvertTypeToString(TransactionType p_eTranType)
		{
			// Types not listed in the switch return this empty string.
			string type = "";

			switch(p_eTranType)
			{
				case TransactionType.Adjustment:
					type = "Adjustment";
					break;

				case TransactionType.Apply:
					type = "Apply";
					break;

				case TransactionType.Charge:
					type = "Charge";
					break;

				case TransactionType.Credit:
					type = "Credit";
					break;

				case TransactionType.DropBalance:
					type = "Drop Balance";
					break;

				case TransactionType.Payment:
					// Payment is the only label taken from a member constant instead of a literal.
					type = m_PAYMENT;
					break;

				case TransactionType.PaymentAdjustment:
					type = "Payment Adjustment";
					break;

				case TransactionType.Refund:
					type = "Refund";
					break;
				
				case TransactionType.Resolution:
					type = "Resolution";
					break;

				case TransactionType.Round:
					type = "Round";
					break;

				case TransactionType.Transfer:
					type = "Transfer";
					break;

				case TransactionType.Rebate:
					type = "Rebate";
					break;
			}

			return type;
		}
		#endregion

		#region Welririx UI

		/// <summary>
		/// Click event for transaction number link
		/// </summary>
		/// <param name="keys">the keys of selection user made</param>
		/// <returns>Result</returns>
		public Result OnClickTransactionNumber(params object[] keys)
		{
			Result rsltFinal = Result.Success;

            ILineItem lineItem = (ILineItem)base.CompList.GetByID("LineItem");

            if (keys.Length > 0)
			{
				string keyString = NullDefault.StringDefault;

                // The D_ or A_ prefix tells the transaction viewer which table the key belongs to.
                // This rule must match PopulateTransactionsGrid, which picks deposit rows whenever
                // the item has any deposit transactions.
                if (lineItem.DepositTransactions.Count > 0)
                    keyString = "D_" + keys[0].ToString();
                else
                    keyString = "A_" + keys[0].ToString();

				// Open the popup for transaction info viewer
				rsltFinal += CallChildApplet("Welririx.Billing.TransactionInfoViewerApplet", null, keyString);
			}

			return rsltFinal;
		}

		/// <summary>
		/// This method fills the Tab with a textbox holding the summary of the line item.
		/// </summary>
		public Result OnClickSummaryTab(params object[] p_Keys)
		{
			Result rsltFinal = Result.Success;

			if(p_Keys.Length > NullDefault.IntDefault)
			{
				// The tab is filled first, then its group area is swapped in, then its data is
				// rendered. Each step runs only if every earlier step succeeded.
				rsltFinal += FillTab(this.VContext.SourceID,Converter.CastToString(p_Keys[0]),PagePath + "/LineItemInfoviewerSummaryTabUserContainerControlSwap.ascx");

				if(rsltFinal.IsSuccess)
				{
					rsltFinal += SwapView(GetDecoratedName(m_SWAP_SUMMARYUccControl),PagePath + "/LineItemInfoviewerSummaryTabGroupAreaSwap.ascx");
				}	

				if(rsltFinal.IsSuccess)
				{
					rsltFinal += RenderSummaryTab();
				}

			}

			return rsltFinal;
		}

		/// <summary>
		/// This method fires when the user wants to penalize the line item payment.
		/// </summary>
		public Result OnClickPenalizeLineItem()
		{
			//Display confirmation dialog to user.
			return OpenQuestionBox("PenalizeConfirmation", new EventDelegate(OnConfirmPenalize));
		}

		/// <summary>
		/// This method opens the PenaltyRunOneOFF applet, passing it the current LineItem, the run type and the current date
		/// </summary>
		public Result OnConfirmPenalize(params object[] args)
		{
			Result rsltFinal = Result.Success;

			// The penalty run opens only when the question box answer is exactly "Yes". Any other
			// answer, or no argument at all, does nothing.
			if((args.Length > 0) && (Converter.CastToString(args[0]).Equals("Yes")))
			{
				ILineItem lineItem = base.CompList.GetByID("LineItem") as ILineItem ;
				// The confirmed penalize action opens the one-off applet with the OneOffPenalty
				// run type and today's date.
				rsltFinal+= CallChildApplet(
					m_ONEOFFPROJECTED_PENALTY,
					new EventDelegate(OnLineItemPenaltyPopupClose), 
					lineItem,
					PenaltyRunType.OneOffPenalty,
					ServerApplication.GetDateNow());
			}

			return rsltFinal;
		}

		/// <summary>
		/// This method fires when the user wants to project the line item payment.
		/// </summary>
		public Result OnClickProjectLineItemPenalty()
		{
			Result rsltFinal = Result.Success;

			ILineItem lineItem = base.CompList.GetByID("LineItem") as ILineItem ;	

			if(lineItem!=null)
			{
				rsltFinal+= CallChildApplet(
					m_ONEOFFPROJECTED_PENALTY,
					new EventDelegate(OnLineItemPenaltyPopupClose), 
					lineItem,
					PenaltyRunType.ProjectPenalty,
					ServerApplication.GetDateNow());
			}

			return rsltFinal;
		}

		/// <summary>
		/// This method fires when the user wants to Waive the penalty.
		/// </summary>
		public Result OnClickWaivePenalty()
		{
			Result rsltFinal = Result.Success;

			ILineItem lineItem = base.CompList.GetByID("LineItem") as ILineItem;	

			if(lineItem!=null)
			{
				rsltFinal+= CallChildApplet(
					m_PenaltyRunWaivePenaltyAppletMoniker,
					new EventDelegate(OnLineItemPenaltyPopupClose), 
					lineItem,
					PenaltyRunType.WaivePenalty,
					ServerApplication.GetDateNow());
			}

			return rsltFinal;
		}
		/// <summary>
		/// This method fires when the penalty run popup is closed
		/// </summary>
		/// <param name="p_objParams">
		/// Array whose first element is the penalty run type the popup was in.
		/// </param>
		public Result OnLineItemPenaltyPopupClose(params object[] p_objParams)
		{
			Result rsltFinal = Result.Success;

			if(p_objParams.Length > 0)
			{
				// The run type is parsed from its string form. An argument that is not a
				// PenaltyRunType name makes Enum.Parse throw.
				PenaltyRunType eRunType = (PenaltyRunType) Enum.Parse(typeof(PenaltyRunType), p_objParams[0].ToString());

				// A projection changes nothing, so only the other run types reload the page when
				// their popup closes.
				if(eRunType != PenaltyRunType.ProjectPenalty)
				{
					//Reload the page.
					rsltFinal+= RenderPage();
				}
			}

			return rsltFinal;
		}

		/// <summary>
		/// Call infoviewer for applications
		/// </summary>
		/// <returns>True for success</returns>
		public Result OnClickApplicationNumber()
		{
			Result rsltFinal = Result.Success;
			int feeKey = NullDefault.IntDefault;

			// The key is the last underscore-separated part of the clicked control's ID. For
			// example, an ID ending in "_57" gives 57.
			string[] arrValues = this.VContext.SourceID.Split('_');
			if (arrValues.Length > 0)
				feeKey = Converter.CastToInt(arrValues[arrValues.Length-1]);

 			// This fee check is "> 1", while the other click handlers use ">
 			// NullDefault.IntDefault".
 			if(feeKey > 1)
 			{
				// load the fee
				IFee fee = base.NewComponent("Welririx.CDR.Fee", this.CurrentUser) as IFee;
				if(fee != null)
				{
					fee.ApplicationFeeKey = feeKey;
					rsltFinal += fee.LoadByKey();

					// check if load was successful
					if(rsltFinal.IsSuccess)
					{
						// depends what type product the fee is associated with
						switch(fee.CDRProductFamily)
						{
							// For Generic fees no viewer is opened.
							case CDRProductFamily.Generic:
								break;
							case CDRProductFamily.BusinessLicense:
								// if the selection is The business license application, let's just open that applet
								// load the component
								ILicenseApplication licenseApplication = base.NewComponent("Welririx.CDR.BusinessLicense.LicenseApplication", this.CurrentUser) as ILicenseApplication;
								if(licenseApplication != null)
								{
									// make license application operative collection
									DBOperativeCollection licenseAppOpCol = new DBOperativeCollection();

									// add the operatives
									licenseAppOpCol.Add(new IDOperativeByCommonID("CDR.BusinessLicense","LicenseApplication.Application",ComparisonOperator.Equals, fee.Application.ApplicationKey));

									rsltFinal += licenseApplication.Load(licenseAppOpCol);

									if(rsltFinal.IsSuccess)
										rsltFinal += CallChildApplet("Welririx.CDR.BusinessLicense.LicApplicationViewerApplet",null, licenseApplication.LicenseKey);
								}
								break;
							case CDRProductFamily.Building:
								// if the selection is The building application, let's just open that applet
								IBuildingApplication bldgApplication = base.NewComponent("Welririx.CDR.Building.BuildingApplication", this.CurrentUser) as IBuildingApplication;
								if(bldgApplication != null)
								{
									// make building application operative collection
									DBOperativeCollection bldgAppOpCol = new DBOperativeCollection();

									// add the operatives
									bldgAppOpCol.Add(new IDOperativeByCommonID("CDR.Building","BuildingApplication.Application",ComparisonOperator.Equals, fee.Application.ApplicationKey));

									rsltFinal += bldgApplication.Load(bldgAppOpCol);

									if(rsltFinal.IsSuccess)
										rsltFinal += CallChildApplet("Welririx.CDR.Building.BldgApplicationViewerApplet",null, bldgApplication.BuildingApplicationKey);
								}
								break;
							case CDRProductFamily.Use:
								// if the selection is The use application, let's just open that applet
								IUseApplication useApplication = base.NewComponent("Welririx.CDR.Use.UseApplication", this.CurrentUser) as IUseApplication;
								if(useApplication != null)
								{
									// make use application operative collection
									DBOperativeCollection useAppOpCol = new DBOperativeCollection();

									// add the operatives
									useAppOpCol.Add(new IDOperativeByCommonID("CDR.Use","UseApplication.Application",ComparisonOperator.Equals, fee.Application.ApplicationKey));

									rsltFinal += useApplication.Load(useAppOpCol);

									if(rsltFinal.IsSuccess)
										rsltFinal += CallChildApplet("Welririx.CDR.Use.UseApplicationViewerApplet",null, useApplication.UseApplicationKey);
								}
								break;
							case CDRProductFamily.CodeEnforcement:
								// if the selection is The code enforcement application, let's just open that applet
								ICase codeEnforceApplication = base.NewComponent("Welririx.CDR.CodeEnforcement.Case", this.CurrentUser) as ICase;
								if(codeEnforceApplication != null)
								{
									// make code enforcement case operative collection
									DBOperativeCollection codeEnforceOpCol = new DBOperativeCollection();

									// add the operatives
									codeEnforceOpCol.Add(new IDOperativeByCommonID("CDR.CodeEnforcement","Case.Application",ComparisonOperator.Equals, fee.Application.ApplicationKey));

									rsltFinal += codeEnforceApplication.Load(codeEnforceOpCol);

									if(rsltFinal.IsSuccess)
										rsltFinal += CallChildApplet("Welririx.CDR.CodeEnforcement.CaseViewerApplet",null, codeEnforceApplication.CaseKey);
								}
								break;
							case CDRProductFamily.Planning:
								// if the selection is The planning application, let's just open that applet
								IPlanningApplication planningApplication = base.NewComponent("Welririx.CDR.Planning.PlanningApplication", this.CurrentUser) as IPlanningApplication;
								if(planningApplication != null)
								{
									// make planning application operative collection
									DBOperativeCollection planAppOpCol = new DBOperativeCollection();

									// add the operatives
									planAppOpCol.Add(new IDOperativeByCommonID("CDR.Planning","PlanningApplication.Application",ComparisonOperator.Equals, fee.Application.ApplicationKey));

									rsltFinal += planningApplication.Load(planAppOpCol);

									if(rsltFinal.IsSuccess)
										rsltFinal += CallChildApplet("Welririx.CDR.Planning.PlanApplicationViewerApplet",null, planningApplication.PlanningApplicationKey);
								}
								break;
							case CDRProductFamily.Project:
								// if the selection is The project application, let's just open that applet
								IProjectApplication projectApplication = base.NewComponent("Welririx.CDR.Project.ProjectApplication", this.CurrentUser) as IProjectApplication;
								if(projectApplication != null)
								{
									// make project application operative collection
									DBOperativeCollection projAppOpCol = new DBOperativeCollection();

									// add the operatives
									projAppOpCol.Add(new IDOperativeByCommonID("CDR.Project","ProjectApplication.Application",ComparisonOperator.Equals, fee.Application.ApplicationKey));

									rsltFinal += projectApplication.Load(projAppOpCol);

									if(rsltFinal.IsSuccess)
										rsltFinal += CallChildApplet("Welririx.CDR.Project.ProjApplicationViewerApplet",null, projectApplication.ProjectApplicationKey);

								}
								break;
							case CDRProductFamily.TradeLicense:

								// if the selection is The trade license application, let's just open that popup

								ITradeLicense tradeLicense = base.NewComponent("Welririx.CDR.TradeLicense.TradeLicense", this.CurrentUser) as ITradeLicense;
								if(tradeLicense != null)
								{
									// make trade license application operative collection
									DBOperativeCollection trdLicAppOpCol = new DBOperativeCollection();

									// add the operatives
									trdLicAppOpCol.Add(new IDOperativeByCommonID("CDR.TradeLicense","TradeLicense.Application",ComparisonOperator.Equals, fee.Application.ApplicationKey));
		
									rsltFinal += tradeLicense.Load(trdLicAppOpCol);

									if(rsltFinal.IsSuccess)
										rsltFinal += CallChildApplet("Welririx.CDR.TradeLicense.TradeLicenseViewerApplet",null, tradeLicense.TradeLicenseKey);

								}
								break;
						}
					}
				}
 			}
			return rsltFinal;
		}

		/// <summary>
		/// This method fills the Tab with datagrid holding the Penalty Table supporting this line item
		/// </summary>
		public Result OnClickPenaltyTableTab(params object[] p_Keys) 
		{
			Result rsltFinal = Result.Success;

			if(p_Keys.Length > NullDefault.IntDefault)
			{
				rsltFinal += FillTab(this.VContext.SourceID,Converter.CastToString(p_Keys[0]),PagePath + "/LineItemInfoviewerPenaltyTabUserContainerControlSwap.ascx");

				if(rsltFinal.IsSuccess)
				{
					rsltFinal += SwapView(GetDecoratedName(m_SWAP_PENALTYUccControl),PagePath + "/LineItemInfoviewerPenaltyTabGroupAreaSwap.ascx");
				}	

				if(rsltFinal.IsSuccess)
				{
					rsltFinal += RenderPenaltyTableTab();
				}
			}
			return rsltFinal;
		}

		/// <summary>
		/// Call Penalty Run 
		/// </summary>
		/// <returns></returns>
		public Result OnClickPenaltyRun()
		{
			Result rsltFinal = Result.Success;
			// The penalty table key is the final underscore-separated part of the control ID. The
			// other click handlers below use the same rule.
			string[] arrValues = this.VContext.SourceID.Split('_');
			int penaltyTableKey = NullDefault.IntDefault;

			if (arrValues.Length > 0)
				penaltyTableKey = Converter.CastToInt(arrValues[arrValues.Length - 1]);

			if(penaltyTableKey > NullDefault.IntDefault)
			{
				// The Result from CallChildApplet is dropped in this handler, so it returns
				// success even if the child applet call fails.
				this.CallChildApplet("Welririx.Billing.PenaltyInfoviewerApplet", null, penaltyTableKey);
			}
			return rsltFinal;
		}

		/// <summary>
		/// On Click LineItem Number
		/// </summary>
		/// <returns></returns>
		public Result OnClickLineItem()
		{
			Result rsltFinal = Result.Success;
			string[] arrValues = this.VContext.SourceID.Split('_');
			long key = NullDefault.LongDefault;

			if (arrValues.Length > 0)
				key = Converter.CastToLong(arrValues[arrValues.Length - 1]);

			if(key > NullDefault.LongDefault)
			{
				// This opens another instance of this same screen, for the line item whose key was
				// clicked.
				this.CallChildApplet("Welririx.Billing.ManageLineItemInfoviewerApplet", null, key);
			}
			
			return rsltFinal;			
		}

		/// <summary>
		/// On Click Adjusment Number
		/// </summary>
		/// <returns></returns>
		public Result OnClickAdjustmentInfoviewer()
		{
			Result rsltFinal = Result.Success;
			string[] arrValues = this.VContext.SourceID.Split('_');
			int key = NullDefault.IntDefault;

			if (arrValues.Length > 0)
				key = Converter.CastToInt(arrValues[arrValues.Length - 1]);

			if(key > NullDefault.IntDefault)
			{
				this.CallChildApplet("Welririx.Billing.AdjustmentInfoviewerApplet", null, key);
			}
			return rsltFinal;			
		}

		/// <summary>
		/// On Click Payment Number
		/// </summary>
		/// <returns></returns>
		public Result OnClickPaymentInfoviewer()
		{
			Result rsltFinal = Result.Success;
			string[] arrValues = this.VContext.SourceID.Split('_');
			int key = NullDefault.IntDefault;

			if (arrValues.Length > 0)
				key = Converter.CastToInt(arrValues[arrValues.Length - 1]);

			if(key > NullDefault.IntDefault)
			{
				this.CallChildApplet("Welririx.Billing.PaymentInfoviewerApplet", null, key);
			}
			return rsltFinal;			
		}

		/// <summary>
		/// On Click Refund Number
		/// </summary>
		/// <returns></returns>
		public Result OnClickRefundInfoviewer()
		{
			Result rsltFinal = Result.Success;
			string[] arrValues = this.VContext.SourceID.Split('_');
			int key = NullDefault.IntDefault;

			if (arrValues.Length > 0)
				key = Converter.CastToInt(arrValues[arrValues.Length - 1]);

			if(key > NullDefault.IntDefault)
			{
				this.CallChildApplet("Welririx.Billing.RefundInfoviewerApplet", null, key);
			}
			return rsltFinal;			
		}

		/// <summary>
		///  On Click Penalty Code
		/// </summary>
		/// <returns></returns>
		public Result OnClickPenaltyCode()
		{
			Result rsltFinal = Result.Success;

			string[] arrValues = this.VContext.SourceID.Split('_');
			int key = NullDefault.IntDefault;

			if (arrValues.Length > 0)
				key = Converter.CastToInt(arrValues[arrValues.Length - 1]);

			if(key > NullDefault.IntDefault)
			{
				this.CallChildApplet("Welririx.Billing.ManagePenaltyTableDetailApplet", null, key);
			}

			return rsltFinal;			
		}

		/// <summary>
		/// This method fires when the user wants to dispute the line item payment.
		/// </summary>
		public Result OnClickDispute()
		{
			Result rsltFinal = Result.Success;
 
 			ILineItem lineItem = base.CompList.GetByID("LineItem") as ILineItem;
	
			// The dispute applet gets zero, the line item key, then zero. Here lineItem is read
			// with no null check, unlike the penalty handlers.
			rsltFinal += this.CallChildApplet(
				m_MANAGEDISPUTEAPPLETMoniker,
				new EventDelegate(OnDisputeClose), 
				0,
				lineItem.LineItemKey,
				0); 

			return rsltFinal;
		}

		/// <summary>
		/// Rebind the line item infoviewer since we may have Disputed/Removed a dispute for the line item.
		/// </summary>
		/// <param name="p_objLineItem"></param>
		/// <returns></returns>
		public Result OnDisputeClose(params object[] p_objLineItem)
		{
			Result rsltFinal = Result.Success;

			// validate incoming parameters
			if(p_objLineItem != null && p_objLineItem.Length>0)
			{
				// The first element is compared with ChildUIResult.Cancel. A cancelled dispute
				// popup leaves the page as it is, and any other result re-renders it.
				long lngResult = Converter.CastToInt(p_objLineItem[0]);

				if(lngResult != (int)ChildUIResult.Cancel)
				{
					// refresh page
					rsltFinal += RenderPage();
				}
			}
			else
			{
				// A missing or empty parameter array is reported as an error instead of being
				// ignored.
				rsltFinal += new Result(this,(int)ErrorCodes.CoreGeneric,
					ResultSeverity.Error,"LineItem Key not found in OnDisputeClose().");
			}
			return rsltFinal;
		}

		#endregion
	}
}
