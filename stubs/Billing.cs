// Stand-in for the business object interfaces, enums and constants of the host application's
// billing module (Welririx.Billing) that the Line Item info viewer uses. Not the product's code.
using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.ConfigurationNew.Derived.RateTable;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Resources.RateTable;

namespace Welririx.Billing
{
    #region Constants and enums

    public static class GlobalConstants
    {
        public static class AccessIDs
        {
            public const int ShowLineItemInfoViewer = 9990;
        }
    }

    public class BillingResult
    {
        public enum CommonResult { InvalidLineItemKey = 2001 }
    }

    public enum CommonResult { InvalidLineItemKey = 2001 }

    public enum AccountStatus { Active, Closed, TerminationPendingApproval }

    public enum BillingFamily { Account, Application }

    public enum LineItemPendingStatus { None, Disputed, InCollection, WrittenOff }

    public enum LineItemSetupOneOffOption { No, True, Surcharge, Discount, LateChargeLineItem }

    public enum LineItemSetupSrvBasedOption { None, Yes, SrvBasedLineItem, ReadingBased, ActualBilling }

    /// <summary>Setup types; Penalty is the penalty line item's type under its other name, Penalizer.</summary>
    public enum LineItemSetupTypeIndicator
    {
        AccountCharge, Adhoc, Adjustment, Arrears, CashierPaymentPending, CompositeWithArrears, CyclicCharges, Deposit,
        DepositAdjustment, DepositCharge, DepositItem, DepositPaid, Interest, Microtransaction, NSF, NSFDebitAccount,
        NSFService, OneOff, Payment, PaymentArrangementCharge, PaymentArrangementInterest, Penalizer, ProrationTemplate,
        RecurringCharge, RecurringCyclicCharges, Refund, Reversal, SecurityItem, ServiceBased, UnappliedFund,
        Penalty = Penalizer
    }

    public enum PenaltyRunType { OneOffPenalty, ProjectPenalty, WaivePenalty }

    public enum ServiceDefinitionAssetType { None, Flat, Garbage, NoAsset, NotApplicable, Quantity, WaterConsumption }

    /// <summary>Stored as numbers in the transaction tables.</summary>
    public enum TransactionDesignator
    {
        None = 0, Principal = 1, Penalty = 2, Deposit = 3, Applied = 4, Balance = 5, Account = 6, BudgetBillingSettle = 7,
        Discount = 8, Interest = 9, Overpay = 10, PaymentResolution = 11, PenaltyInterest = 12, Surcharge = 13
    }

    /// <summary>Stored as numbers in the transaction tables.</summary>
    public enum TransactionType
    {
        None = 0, Adjustment = 1, Apply = 2, Charge = 3, Credit = 4, Debit = 5, DropBalance = 6, Payment = 7,
        PaymentAdjustment = 8, Rebate = 9, Refund = 10, Resolution = 11, Round = 12, Transfer = 13
    }

    /// <summary>Keys of the deposit charge setups that the code knows by name.</summary>
    public enum enumDepositChargeDepositChargeKey { PerUsageUnit = 2 }

    #endregion

    #region Business object interfaces

    public interface ICodeValue { string Code { get; } string Description { get; } }
    public interface IComments { string Text { get; } }
    public interface IFormula { string SourceCode { get; } }
    public interface ITitled { string Title { get; } }
    public interface IContactIdentity { string FirstName { get; } string LastName { get; } }
    public interface IContact { IContactIdentity Identity { get; } }
    public interface IEmployee { object EmployeeID { get; } string Name { get; } IContact Contact { get; } }
    public interface IBillRun { int BillRunKey { get; } }
    public interface IPenalty { int PenaltyKey { get; } }
    public interface IRefund { int RefundKey { get; } }
    public interface IPaymentBatch { string Number { get; } }

    public interface IAccount
    {
        int AccountKey { get; }
        AccountStatus Status { get; }
        decimal UnpaidDepositDemand { get; }
    }

    public interface IBillType
    {
        int BillTypeKey { get; }
        bool IsPenaltyPenalized { get; }
        bool IsPenalizeAll { get; }
        decimal MinChargeAmount { get; }
        decimal BillMinimum { get; }
        decimal BillMaximum { get; }
    }

    public interface IBill
    {
        int BillKey { get; }
        IBillRun BillRun { get; }
        IAccount Account { get; }
        bool IsPosted { get; }
        bool IsReversed { get; }
        DateTime DelinquentDate { get; }
        IBillType BillType { get; }
        decimal VariantActualAmount { get; }
        decimal BudgetedActualAmount { get; }
        decimal BudgetedAmount { get; }
        decimal VariantBudgetedAmount { get; }
        IEnumerable LineItems { get; }
        string BillNumber { get; }
    }

    public interface IServiceDefinition { string Service { get; } }

    public interface IServiceOptions
    {
        ICodeValue ServiceDistrict { get; }
        ICodeValue Class { get; }
        IServiceDefinition ServiceDefinition { get; }
        ServiceDefinitionAssetType AssetType { get; }
        double ConsumptionPercentage { get; }
        bool IsFixedChargeInAdvance { get; }
    }

    public interface IAccountService
    {
        int AccountServiceKey { get; }
        IServiceOptions ServiceOptions { get; }
        IEnumerable AccountGarbageFields { get; }
        IEnumerable AccountQuantityFields { get; }
    }

    public interface IGarbageItem { double Capacity { get; } string CapacityUOM { get; } }

    public interface IAccountGarbageItem
    {
        int AccountGarbageItemKey { get; }
        IGarbageItem GarbageItem { get; }
        int QuantityAtAddress { get; }
    }

    public interface IAccountGarbageField
    {
        int AccountGarbageFieldKey { get; }
        int NumberOfPickups { get; }
        ITitled GarbageField { get; }
        IEnumerable AccountGarbageItems { get; }
    }

    public interface IAccountQuantityItem
    {
        int AccountQuantityItemKey { get; }
        ITitled QuantityItem { get; }
        int QuantityAtAddress { get; }
    }

    public interface IAccountQuantityField
    {
        int AccountQuantityFieldKey { get; }
        ITitled QuantityField { get; }
        IEnumerable AccountQuantityItems { get; }
    }

    public interface ILineItemSetup
    {
        LineItemSetupTypeIndicator TypeIndicator { get; }
        IFormula ConditionFormula { get; }
        IFormula ValueFormula { get; }
        LineItemSetupSrvBasedOption ServiceBasedTypeIndicator { get; }
        object Designation { get; }
        LineItemSetupOneOffOption OneOffTypeIndicator { get; }
        ICodeValue LineItemType { get; }
        ICodeValue LineItemGroup { get; }
        ICodeValue PenaltyCode { get; }
        int LineItemSetupKey { get; }
        bool IsDelinquencyExempt { get; }
        BillingFamily BillingFamily { get; }
        string Code { get; }
        string Description { get; }
    }

    public interface ILineItem
    {
        long LineItemKey { get; set; }
        Result LoadByKey();
        Result Clear();
        IDepositTransactionCollection DepositTransactions { get; }
        IAccountTransactionCollection AccountTransactions { get; }
        IBill Bill { get; }
        ILineItemSetup LineItemSetup { get; }
        IList LineItemRates { get; }
        IAccountService AccountService { get; }
        LineItemPendingStatus PendingType { get; }
        bool IsFullyPenalized { get; }
        DateTime PenaltyDate { get; }
        decimal Principal { get; }
        decimal PRAdjustment { get; }
        decimal PRPayment { get; }
        decimal PRRebates { get; }
        decimal Penalty { get; }
        decimal PEAdjustment { get; }
        decimal PEPayment { get; }
        decimal Deposit { get; }
        decimal DepositAdjustment { get; }
        decimal DepositPayment { get; }
        decimal LineItemAmount { get; }
        decimal LineItemUnits { get; }
        Result AdjustToZero();
        bool IsVariant { get; }
        decimal ActualAmount { get; }
        decimal VarianceAmount { get; }
        Result GetPayKey(out ArrayList payKeys);
        bool IsPaid { get; }
        string PrintText { get; }
    }

    public interface ILineItemCollection
    {
        Result LoadLinkedLineItem(int billTypeKey, int billKey, int lineItemSetupKey);
    }

    public interface ILineItemRate
    {
        ICalculationDetail CalculationDetail { get; }
        DateTime FixedChgFromDate { get; }
        DateTime FixedChgToDate { get; }
        int LineItemRateKey { get; }
        int FixedChgPeriodsInYear { get; }
        int FixedChgChargeDays { get; }
        int FixedChgPeriodDays { get; }
        int FixedChgNumberPeriods { get; }
        ILineItem LineItem { get; }
        IAccountService AccountService { get; }
        IOneoffCharge OneoffCharge { get; }
        IDepositCharge DepositCharge { get; }
    }

    public interface IPayment
    {
        int PaymentKey { get; }
        IPaymentBatch PaymentBatch { get; }
        long TraceNumber { get; }
    }

    public interface IPaymentCollection
    {
        Result LoadPaymentDetailsForLineItem(ArrayList payKeys, ref DataTable table);
        Result LoadPaymentDetails(ArrayList payKeys, string filter);
    }

    public interface IAdjustment
    {
        int AdjustmentKey { get; }
        IEmployee AdjustedBy { get; }
        DateTime AdjustmentDateTime { get; }
        ICodeValue Reason { get; }
        IComments Comments { get; }
        ICodeValue AdjustmentTypeSetup { get; }
    }

    public interface IAdjustmentCollection : IEnumerable
    {
        Result LoadAdjustmentDetails(ArrayList adjustmentKeys, ref DataTable table);
        Result LoadAdjustmentDetailsForLineItem(ArrayList adjustmentKeys, ref DataTable table);
    }

    public interface IDepositAdjustment
    {
        int DepositAdjustmentKey { get; }
        IEmployee AdjustedBy { get; }
        DateTime AdjustmentDateTime { get; }
        ICodeValue Reason { get; }
        IComments Comments { get; }
    }

    public interface IDepositAdjustmentCollection : IEnumerable
    {
        Result LoadDepositAdjustmentDetailsForLineItem(ArrayList adjustmentKeys, ref DataTable table);
        Result LoadDepositAdjustmentDetails(ArrayList adjustmentKeys, ref DataTable table);
    }

    public interface IDepositCharge
    {
        int DepositChargeKey { get; }
        decimal Amount { get; }
    }

    public interface IDepositChargeCollection : IEnumerable
    {
        Result LoadDepositChargesDetails(ArrayList depositChargeKeys);
    }

    public interface IOneoffCharge
    {
        int OneoffChargeKey { get; }
        decimal Subtotal { get; }
        ILineItemSetup LineItemSetup { get; }
        double Quantity { get; }
        decimal Amount { get; }
        string UnitOfMeasure { get; }
    }

    public interface IOneoffChargeCollection : IEnumerable
    {
        int Count { get; }
        Result LoadOneoffChargesDetails(ArrayList oneoffChargeKeys);
    }

    public interface IAccountTransaction
    {
        IPayment Payment { get; }
        IAccountTransaction ReferenceTransaction { get; }
        long TransactionNumber { get; }
        TransactionDesignator TransactionDesignator { get; }
        TransactionType TransactionType { get; }
        IAdjustment Adjustment { get; }
        decimal Amount { get; }
        Result GetAppliedAmount(int adjustmentKey, ref decimal amount);
        Result GetOtherAmountForAdjustments(int adjustmentKey, ref decimal amount);
        IOneoffCharge OneoffCharge { get; }
        CDR.IFee ApplicationFee { get; }
    }

    public interface IAccountTransactionCollection : IEnumerable
    {
        int Count { get; }
        object this[int index] { get; }
        Result Load();
        decimal GetSumTransactionsForLineItem();
        Result LoadBillTransactionsForAdjustment(ArrayList transactionNumbers);
        Result LoadTransactionsForPenalty(ArrayList lineItemKeys, int accountKey, ref DataSetPager pager);
    }

    public interface IDepositTransaction
    {
        IPayment Payment { get; }
        IDepositAdjustment DepositAdjustment { get; }
        CDR.IFee ApplicationFee { get; }
        IDepositCharge DepositCharge { get; }
    }

    public interface IDepositTransactionCollection : IEnumerable
    {
        int Count { get; }
        object this[int index] { get; }
        Result Load();
    }

    public interface IDispute
    {
        int DisputeKey { get; }
        IEmployee AssignedTo { get; }
        string DisputeCode { get; }
        DateTime DisputeDateTime { get; }
        DateTime AssignedDateTime { get; }
        Result Clear();
        Result CopyFrom(object source);
    }

    public interface IDisputeCollection
    {
        Result LoadDisputedBillItem(int billKey);
        Result LoadDisputedLineItem(long lineItemKey);
        int Count { get; }
        object this[int index] { get; }
    }

    public interface IAccountActivity { IPenalty Penalty { get; } }

    public interface IAccountActivityCollection : IEnumerable
    {
        Result LoadAccountActivityDetails(int lineItemSetupKey, int billKey);
    }

    public interface IPenaltyFrequency
    {
        object FrequencyType { get; }
        int NumberOfDays { get; }
        decimal FlatAmount { get; }
        decimal PenaltyPercentage { get; }
    }

    public interface ILineItemPenaltyStage
    {
        decimal PenaltyAmount { get; }
        DateTime PenaltyDate { get; }
        IPenaltyFrequency PenaltyFrequency { get; }
        decimal LineItemAmount { get; }
        int LineItemPenaltyStageKey { get; }
        int DailyNumberOfDays { get; }
    }

    public interface IPenaltyTable
    {
        int PenaltyTableKey { get; }
        ICodeValue PenaltyCode { get; }
        DateTime EffectiveDate { get; }
    }

    public interface IPenaltyTableDetail
    {
        string NodeSource { get; }
        string NodeName { get; }
        bool IsDailyInterest { get; }
        decimal MinAmount { get; }
        decimal MaxAmount { get; }
        DateTime EffectiveDate { get; }
    }

    public interface IPenaltyTableDetailCollection
    {
        Result LoadAccountAddressOrServiceList(string listName, ref DataTable table);
    }

    public interface ILineItemPenalty
    {
        ILineItem LineItem { get; }
        IEnumerable LineItemPenaltyStages { get; }
        IPenaltyTable PenaltyTable { get; }
        IPenaltyTableDetail PenaltyTableDetail { get; }
        decimal PenaltyAmount { get; }
    }

    public interface ILineItemPenaltyCollection : IEnumerable
    {
        Result LoadPenalizeLineItems(ArrayList penaltyKeys, int accountKey);
        Result LoadPenaltyLineItems(ArrayList penaltyKeys, long lineItemKey);
    }

    public interface IRefundItem
    {
        IAdjustment Adjustment { get; }
        IPayment Payment { get; }
        IDepositCharge DepositCharge { get; }
        decimal Amount { get; }
        IRefund Refund { get; }
    }

    public interface IRefundItemCollection : IEnumerable
    {
        Result LoadRefundItems(long lineItemKey);
        int Count { get; }
        int Refund { get; }
    }

    #endregion
}

namespace Welririx.Resources.RateTable
{
    public enum RateCodeType { Service, Penalty }

    public enum RateDetailParentValue { Added, Divided, Multiplied, Subtracted, Percent }

    public enum RateTableRateType
    {
        Base, BlockRate, Constant, Minimum, Percentage, PERCENTAGE, PercentageBased, PercentageOfBaseMeterCharges,
        Rate, RATE_TABLE, Usage
    }

    public interface IRateCode { string RateCode { get; } RateCodeType CodeType { get; } }

    public interface IRateTable { IRateCode RateCode { get; } DateTime EffectiveDate { get; } }

    public interface IRateTableSetup
    {
        DateTime EffectiveDate { get; }
        IRateCode RateCode { get; }
        int RateTableSetupKey { get; }
    }

    public interface IRateTableDetail
    {
        string NodeSource { get; }
        string NodeName { get; }
        RateTableRateType RateType { get; }
        int RateTableDetailKey { get; }
        string UOM { get; }
        bool IsProrateBase { get; }
        bool IsProrateSteps { get; }
        bool UseOverage { get; }
        double GetStepUsage(int step);
        decimal GetStepRate(int step);
        IRateTableSetup RateTableSetup { get; }
        DateTime EffectiveDate { get; }
        RateDetailParentValue ParentValue { get; }
        IRateTableDetail Branch { get; }
    }

    public interface IRateTableDetailCollection
    {
        Result LoadCommonSourceList(RateCodeType codeType, ref DataTable table);
    }

    public interface ICalculationTable
    {
        long CalculationTableKey { get; }
        IRateTable RateTable { get; }
        bool FormulaUsed { get; }
        bool FormulaLast { get; }
        string FormulaName { get; }
        decimal FormulaInput { get; }
        decimal FormulaOutput { get; }
        bool Prorated { get; }
        int UsageDays { get; }
        int CycleDays { get; }
        bool MaximumUsed { get; }
        decimal MaximumCharge { get; }
        bool MinimumUsed { get; }
        decimal MinimumCharge { get; }
    }

    public interface ICalculationDetail
    {
        IRateTableDetail RateTableDetail { get; }
        decimal ProratedAmount { get; }
        decimal FullAmount { get; }
        double TotalBillableUsage { get; }
        double ConvertedUnits { get; }
        bool IsProrateStepsRateChange { get; }
        string UnitOfMeasure { get; }
        DateTime EffectiveDate { get; }
        DateTime EffectiveToDate { get; }
        double BaseBillableUsage { get; }
        double RatePerUnit { get; }
        decimal MinimumCharge { get; }
        decimal MaximumCharge { get; }
        int NumberServiceDays { get; }
        int StandardCycleDays { get; }
        int NumberUsageDays { get; }
        int NumberTotalUsageDays { get; }
        int DaysBetweenReads { get; }
        int UseForProrating { get; }
        int NumberOfSteps { get; }
        decimal GetStepChargeAmount(int step);
        double GetProratedStepUnits(int step);
        double GetStepUsage(int step);
        ICalculationTable CalculationTable { get; }
    }
}

namespace Welririx.CDR
{
    public enum CDRProductFamily { Generic, BusinessLicense, Building, Use, CodeEnforcement, Planning, Project, TradeLicense }

    public interface IApplication { int ApplicationKey { get; } string ApplicationNumber { get; } }

    public interface IFee
    {
        int ApplicationFeeKey { get; set; }
        Result LoadByKey();
        CDRProductFamily CDRProductFamily { get; }
        IApplication Application { get; }
        bool IsLoaded { get; }
        DateTime AppliedDateTime { get; }
        double Quantity { get; }
    }
}

namespace Welririx.CDR.BusinessLicense { public interface ILicenseApplication { Result Load(DBOperativeCollection operatives); int LicenseKey { get; } } }
namespace Welririx.CDR.Building { public interface IBuildingApplication { Result Load(DBOperativeCollection operatives); int BuildingApplicationKey { get; } } }
namespace Welririx.CDR.Use { public interface IUseApplication { Result Load(DBOperativeCollection operatives); int UseApplicationKey { get; } } }
namespace Welririx.CDR.CodeEnforcement { public interface ICase { Result Load(DBOperativeCollection operatives); int CaseKey { get; } } }
namespace Welririx.CDR.Planning { public interface IPlanningApplication { Result Load(DBOperativeCollection operatives); int PlanningApplicationKey { get; } } }
namespace Welririx.CDR.Project { public interface IProjectApplication { Result Load(DBOperativeCollection operatives); int ProjectApplicationKey { get; } } }
namespace Welririx.CDR.TradeLicense { public interface ITradeLicense { Result Load(DBOperativeCollection operatives); int TradeLicenseKey { get; } } }
