// Stand-in for the host application's billing business objects (Welririx.Billing), created by
// moniker: each reads its row and its children from the database (one XML data file).
// It is not the product's code; it holds only what the Line Item info viewer calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.RateTable;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.CDR;
using Welririx.Resources.RateTable;

namespace Welririx.Billing
{
    public class ProcessUtility
    {
        public ProcessUtility(UserContext user) { }

        /// <summary>The meter size processing mode set in the Configuration table.</summary>
        public RateTableConfig.MeterSizeProcessingMode MeterSizeProcessingMode
        {
            get
            {
                DataTable configuration = Database.Table("Configuration");
                return Database.Enum<RateTableConfig.MeterSizeProcessingMode>(configuration == null || configuration.Rows.Count == 0 ? null : configuration.Rows[0], "MeterSizeProcessingMode");
            }
        }
    }

    public class Employee : Record, IEmployee, IContact, IContactIdentity
    {
        public Employee() : base("Employee", "EmployeeKey") { }
        public object EmployeeID { get { return Str("EmployeeID"); } }
        public string Name { get { return Str("Name"); } }
        public IContact Contact { get { return this; } }
        public IContactIdentity Identity { get { return this; } }
        public string FirstName { get { return Str("FirstName"); } }
        public string LastName { get { return Str("LastName"); } }
    }

    public class Account : Record, IAccount
    {
        public Account() : base("Account", "AccountKey") { }
        public int AccountKey { get { return Key; } }
        public AccountStatus Status { get { return Enum<AccountStatus>("Status"); } }
        public decimal UnpaidDepositDemand { get { return Dec("UnpaidDepositDemand"); } }
    }

    public class BillRun : Record, IBillRun
    {
        public BillRun() : base("BillRun", "BillRunKey") { }
        public int BillRunKey { get { return Key; } }
    }

    public class BillType : Record, IBillType
    {
        public BillType() : base("BillType", "BillTypeKey") { }
        public int BillTypeKey { get { return Key; } }
        public bool IsPenaltyPenalized { get { return Bool("IsPenaltyPenalized"); } }
        public bool IsPenalizeAll { get { return Bool("IsPenalizeAll"); } }
        public decimal MinChargeAmount { get { return Dec("MinChargeAmount"); } }
        public decimal BillMinimum { get { return Dec("BillMinimum"); } }
        public decimal BillMaximum { get { return Dec("BillMaximum"); } }
    }

    public class Bill : Record, IBill
    {
        public Bill() : base("Bill", "BillKey") { }
        public int BillKey { get { return Key; } }
        public IBillRun BillRun { get { return Ref<BillRun>("BillRunKey"); } }
        public IAccount Account { get { return Ref<Account>("AccountKey"); } }
        public bool IsPosted { get { return Bool("IsPosted"); } }
        public bool IsReversed { get { return Bool("IsReversed"); } }
        public DateTime DelinquentDate { get { return Date("DelinquentDate"); } }
        public IBillType BillType { get { return Ref<BillType>("BillTypeKey"); } }
        public decimal VariantActualAmount { get { return Dec("VariantActualAmount"); } }
        public decimal BudgetedActualAmount { get { return Dec("BudgetedActualAmount"); } }
        public decimal BudgetedAmount { get { return Dec("BudgetedAmount"); } }
        public decimal VariantBudgetedAmount { get { return Dec("VariantBudgetedAmount"); } }
        public IEnumerable LineItems { get { return Children<LineItem>("LineItem"); } }
        public string BillNumber { get { return Str("BillNumber"); } }
    }

    /// <summary>A service of the account with its options and definition, held in one row.</summary>
    public class AccountService : Record, IAccountService, IServiceOptions, IServiceDefinition
    {
        public AccountService() : base("AccountService", "AccountServiceKey") { }
        public int AccountServiceKey { get { return Key; } }
        public IServiceOptions ServiceOptions { get { return this; } }
        public IEnumerable AccountGarbageFields { get { return Children<AccountGarbageField>("AccountGarbageField"); } }
        public IEnumerable AccountQuantityFields { get { return Children<AccountQuantityField>("AccountQuantityField"); } }
        public ICodeValue ServiceDistrict { get { return new CodeValue(Str("ServiceDistrict"), ""); } }
        public ICodeValue Class { get { return new CodeValue(Str("Class"), ""); } }
        public IServiceDefinition ServiceDefinition { get { return this; } }
        public ServiceDefinitionAssetType AssetType { get { return Enum<ServiceDefinitionAssetType>("AssetType"); } }
        public double ConsumptionPercentage { get { return Dbl("ConsumptionPercentage"); } }
        public bool IsFixedChargeInAdvance { get { return Bool("IsFixedChargeInAdvance"); } }
        public string Service { get { return Str("Service"); } }
    }

    public class AccountGarbageField : Record, IAccountGarbageField
    {
        public AccountGarbageField() : base("AccountGarbageField", "AccountGarbageFieldKey") { }
        public int AccountGarbageFieldKey { get { return Key; } }
        public int NumberOfPickups { get { return Int("NumberOfPickups"); } }
        public ITitled GarbageField { get { return new CodeValue(Str("Title"), ""); } }
        public IEnumerable AccountGarbageItems { get { return Children<AccountGarbageItem>("AccountGarbageItem"); } }
    }

    public class AccountGarbageItem : Record, IAccountGarbageItem, IGarbageItem
    {
        public AccountGarbageItem() : base("AccountGarbageItem", "AccountGarbageItemKey") { }
        public int AccountGarbageItemKey { get { return Key; } }
        public IGarbageItem GarbageItem { get { return this; } }
        public int QuantityAtAddress { get { return Int("QuantityAtAddress"); } }
        public double Capacity { get { return Dbl("Capacity"); } }
        public string CapacityUOM { get { return Str("CapacityUOM"); } }
    }

    public class AccountQuantityField : Record, IAccountQuantityField
    {
        public AccountQuantityField() : base("AccountQuantityField", "AccountQuantityFieldKey") { }
        public int AccountQuantityFieldKey { get { return Key; } }
        public ITitled QuantityField { get { return new CodeValue(Str("Title"), ""); } }
        public IEnumerable AccountQuantityItems { get { return Children<AccountQuantityItem>("AccountQuantityItem"); } }
    }

    public class AccountQuantityItem : Record, IAccountQuantityItem
    {
        public AccountQuantityItem() : base("AccountQuantityItem", "AccountQuantityItemKey") { }
        public int AccountQuantityItemKey { get { return Key; } }
        public ITitled QuantityItem { get { return new CodeValue(Str("Title"), ""); } }
        public int QuantityAtAddress { get { return Int("QuantityAtAddress"); } }
    }

    public class LineItemSetup : Record, ILineItemSetup
    {
        public LineItemSetup() : base("LineItemSetup", "LineItemSetupKey") { }
        public LineItemSetupTypeIndicator TypeIndicator { get { return Enum<LineItemSetupTypeIndicator>("TypeIndicator"); } }
        public IFormula ConditionFormula { get { return new CodeValue(Str("ConditionFormula"), ""); } }
        public IFormula ValueFormula { get { return new CodeValue(Str("ValueFormula"), ""); } }
        public LineItemSetupSrvBasedOption ServiceBasedTypeIndicator { get { return Enum<LineItemSetupSrvBasedOption>("ServiceBasedTypeIndicator"); } }
        public object Designation { get { return Str("Designation"); } }
        public LineItemSetupOneOffOption OneOffTypeIndicator { get { return Enum<LineItemSetupOneOffOption>("OneOffTypeIndicator"); } }
        public ICodeValue LineItemType { get { return new CodeValue(Str("LineItemType"), ""); } }
        public ICodeValue LineItemGroup { get { return new CodeValue(Str("LineItemGroup"), ""); } }
        public ICodeValue PenaltyCode { get { return new CodeValue(Str("PenaltyCode"), ""); } }
        public int LineItemSetupKey { get { return Key; } }
        public bool IsDelinquencyExempt { get { return Bool("IsDelinquencyExempt"); } }
        public BillingFamily BillingFamily { get { return Enum<BillingFamily>("BillingFamily"); } }
        public string Code { get { return Str("Code"); } }
        public string Description { get { return Str("Description"); } }
    }

    public class LineItem : Record, ILineItem
    {
        public LineItem() : base("LineItem", "LineItemKey") { }

        public long LineItemKey { get { return LongKey; } set { KeyText = value.ToString(); } }
        public Result LoadByKey() { return LoadRow(); }

        public Result Clear()
        {
            KeyText = "";
            return Result.Success;
        }

        public IDepositTransactionCollection DepositTransactions { get { return new DepositTransactionCollection(LineItemKey); } }
        public IAccountTransactionCollection AccountTransactions { get { return new AccountTransactionCollection(LineItemKey); } }
        public IBill Bill { get { return Ref<Bill>("BillKey"); } }
        public ILineItemSetup LineItemSetup { get { return Ref<LineItemSetup>("LineItemSetupKey"); } }
        public IList LineItemRates { get { return new ArrayList(Children<LineItemRate>("LineItemRate")); } }
        public IAccountService AccountService { get { return Ref<AccountService>("AccountServiceKey"); } }
        public LineItemPendingStatus PendingType { get { return Enum<LineItemPendingStatus>("PendingType"); } }
        public bool IsFullyPenalized { get { return Bool("IsFullyPenalized"); } }
        public DateTime PenaltyDate { get { return Date("PenaltyDate"); } }
        public decimal Principal { get { return Dec("Principal"); } }
        public decimal PRAdjustment { get { return Dec("PRAdjustment"); } }
        public decimal PRPayment { get { return Dec("PRPayment"); } }
        public decimal PRRebates { get { return Dec("PRRebates"); } }
        public decimal Penalty { get { return Dec("Penalty"); } }
        public decimal PEAdjustment { get { return Dec("PEAdjustment"); } }
        public decimal PEPayment { get { return Dec("PEPayment"); } }
        public decimal Deposit { get { return Dec("Deposit"); } }
        public decimal DepositAdjustment { get { return Dec("DepositAdjustment"); } }
        public decimal DepositPayment { get { return Dec("DepositPayment"); } }
        public decimal LineItemAmount { get { return Dec("LineItemAmount"); } }
        public decimal LineItemUnits { get { return Dec("LineItemUnits"); } }
        public bool IsVariant { get { return Bool("IsVariant"); } }
        public decimal ActualAmount { get { return Dec("ActualAmount"); } }
        public decimal VarianceAmount { get { return Dec("VarianceAmount"); } }
        public bool IsPaid { get { return Bool("IsPaid"); } }
        public string PrintText { get { return Str("PrintText"); } }

        /// <summary>The keys of the payments on the line item's account and deposit transactions.</summary>
        public Result GetPayKey(out ArrayList payKeys)
        {
            payKeys = new ArrayList(AccountTransactions.Cast<IAccountTransaction>().Select(t => t.Payment.PaymentKey)
                .Concat(DepositTransactions.Cast<IDepositTransaction>().Select(t => t.Payment.PaymentKey))
                .Where(key => key > 1).Distinct().ToList());
            return Result.Success;
        }

        /// <summary>Records the adjustment that brings the principal, penalty and deposit outstanding to zero: an
        /// adjustment, an account transaction for each part adjusted, and the line item's adjusted balances.</summary>
        public Result AdjustToZero()
        {
            if (Row == null) return new Result(this, (long)ErrorCodes.NoDataFound, ResultSeverity.Error, "No line item loaded to adjust.");
            decimal principal = Principal + PRAdjustment + PRPayment + PRRebates;
            decimal penalty = Penalty + PEAdjustment + PEPayment;
            decimal deposit = Deposit + DepositAdjustment + DepositPayment;
            DateTime now = ServerApplication.GetDateNow();
            DataTable users = Database.Table("User");
            int adjustmentKey = Database.NextKey("Adjustment", "AdjustmentKey");
            Database.Insert("Adjustment", new Dictionary<string, object>
            {
                { "AdjustmentKey", adjustmentKey }, { "LineItemKey", LineItemKey }, { "Amount", -(principal + penalty + deposit) },
                { "AdjustmentDateTime", now }, { "AdjustedByKey", users == null || users.Rows.Count == 0 ? "" : Database.Str(users.Rows[0], "EmployeeKey") },
                { "Reason", "ZERO" }, { "ReasonDescription", "Adjust balance to zero" }, { "AdjustmentType", "ADJZERO" }, { "IsFullyPaid", "Y" }
            });
            foreach (var part in new[] { Tuple.Create(TransactionDesignator.Principal, principal, "PRAdjustment"),
                                         Tuple.Create(TransactionDesignator.Penalty, penalty, "PEAdjustment"),
                                         Tuple.Create(TransactionDesignator.Deposit, deposit, "DepositAdjustment") }.Where(p => p.Item2 != 0))
            {
                Database.Insert("AccountTransaction", new Dictionary<string, object>
                {
                    { "TransactionNumber", Database.NextKey("AccountTransaction", "TransactionNumber") }, { "LineItemKey", LineItemKey },
                    { "AdjustmentKey", adjustmentKey }, { "PaymentKey", 1 }, { "Amount", -part.Item2 }, { "TransactionDateTime", now },
                    { "TransactionType", (int)TransactionType.Adjustment }, { "TransactionDesignator", (int)part.Item1 }
                });
                if (!Row.Table.Columns.Contains(part.Item3)) Row.Table.Columns.Add(part.Item3);
                Row[part.Item3] = (Dec(part.Item3) - part.Item2).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return Result.Success;
        }
    }

    public class LineItemCollection : RecordCollection<LineItem>, ILineItemCollection
    {
        /// <summary>The line items of the bill whose setup is linked to the given setup.</summary>
        public Result LoadLinkedLineItem(int billTypeKey, int billKey, int lineItemSetupKey)
        {
            HashSet<string> linkedSetups = new HashSet<string>(Database.Rows("LineItemSetup", "LinkedLineItemSetupKey", lineItemSetupKey).Select(row => Database.Str(row, "LineItemSetupKey")));
            return Fill(Database.Rows("LineItem", "BillKey", billKey).Where(row => linkedSetups.Contains(Database.Str(row, "LineItemSetupKey"))));
        }
    }

    /// <summary>A rate of the line item with its calculation detail, held in one row; its steps are CalculationStep rows.</summary>
    public class LineItemRate : Record, ILineItemRate, ICalculationDetail
    {
        public LineItemRate() : base("LineItemRate", "LineItemRateKey") { }
        public ICalculationDetail CalculationDetail { get { return this; } }
        public DateTime FixedChgFromDate { get { return Date("FixedChgFromDate"); } }
        public DateTime FixedChgToDate { get { return Date("FixedChgToDate"); } }
        public int LineItemRateKey { get { return Key; } }
        public int FixedChgPeriodsInYear { get { return Int("FixedChgPeriodsInYear"); } }
        public int FixedChgChargeDays { get { return Int("FixedChgChargeDays"); } }
        public int FixedChgPeriodDays { get { return Int("FixedChgPeriodDays"); } }
        public int FixedChgNumberPeriods { get { return Int("FixedChgNumberPeriods"); } }
        public ILineItem LineItem { get { return Ref<LineItem>("LineItemKey"); } }
        public IAccountService AccountService { get { return Ref<AccountService>("AccountServiceKey"); } }
        public IOneoffCharge OneoffCharge { get { return Ref<OneoffCharge>("OneoffChargeKey"); } }
        public IDepositCharge DepositCharge { get { return Ref<DepositCharge>("DepositChargeKey"); } }

        public IRateTableDetail RateTableDetail { get { return Ref<RateTableDetail>("RateTableDetailKey"); } }
        public decimal ProratedAmount { get { return Dec("ProratedAmount"); } }
        public decimal FullAmount { get { return Dec("FullAmount"); } }
        public double TotalBillableUsage { get { return Dbl("TotalBillableUsage"); } }
        public double ConvertedUnits { get { return Dbl("ConvertedUnits"); } }
        public bool IsProrateStepsRateChange { get { return Bool("IsProrateStepsRateChange"); } }
        public string UnitOfMeasure { get { return Str("UnitOfMeasure"); } }
        public DateTime EffectiveDate { get { return Date("EffectiveDate"); } }
        public DateTime EffectiveToDate { get { return Date("EffectiveToDate"); } }
        public double BaseBillableUsage { get { return Dbl("BaseBillableUsage"); } }
        public double RatePerUnit { get { return Dbl("RatePerUnit"); } }
        public decimal MinimumCharge { get { return Dec("MinimumCharge"); } }
        public decimal MaximumCharge { get { return Dec("MaximumCharge"); } }
        public int NumberServiceDays { get { return Int("NumberServiceDays"); } }
        public int StandardCycleDays { get { return Int("StandardCycleDays"); } }
        public int NumberUsageDays { get { return Int("NumberUsageDays"); } }
        public int NumberTotalUsageDays { get { return Int("NumberTotalUsageDays"); } }
        public int DaysBetweenReads { get { return Int("DaysBetweenReads"); } }
        public int UseForProrating { get { return Int("UseForProrating"); } }
        public int NumberOfSteps { get { return Steps.Count(); } }
        public ICalculationTable CalculationTable { get { return Ref<CalculationTable>("CalculationTableKey"); } }

        public decimal GetStepChargeAmount(int step) { return Database.Dec(Step(step), "ChargeAmount"); }
        public double GetProratedStepUnits(int step) { return Database.Dbl(Step(step), "ProratedUnits"); }
        public double GetStepUsage(int step) { return Database.Dbl(Step(step), "Usage"); }

        private IEnumerable<DataRow> Steps { get { return Database.Rows("CalculationStep", "LineItemRateKey", LineItemRateKey); } }
        private DataRow Step(int step) { return Steps.FirstOrDefault(row => Database.Int(row, "Step") == step); }
    }

    public class Payment : Record, IPayment, IPaymentBatch
    {
        public Payment() : base("Payment", "PaymentKey") { }
        public int PaymentKey { get { return Key; } }
        public IPaymentBatch PaymentBatch { get { return this; } }
        public long TraceNumber { get { return Long("TraceNumber"); } }
        public string Number { get { return Str("BatchNumber"); } }
        public decimal Amount { get { return Dec("Amount"); } }
        public DateTime PaymentDate { get { return Date("PaymentDate"); } }
    }

    public class PaymentCollection : RecordCollection<Payment>, IPaymentCollection
    {
        /// <summary>The payments of the keys as a table, with an applied amount of zero to be totalled by the caller.</summary>
        public Result LoadPaymentDetailsForLineItem(ArrayList payKeys, ref DataTable table)
        {
            table = Database.Project(table, Record.List<Payment>(Database.RowsIn("Payment", "PaymentKey", payKeys)).Select(p => new Dictionary<string, object>
                {
                    { "gcPayKey", p.PaymentKey }, { "gcBatchNumber", p.Number }, { "gcTraceNumber", p.TraceNumber },
                    { "gcPaymentDate", p.PaymentDate }, { "gcAmount", p.Amount }, { "gcAppliedAmount", 0m }
                }),
                "gcPayKey", typeof(int), "gcBatchNumber", typeof(string), "gcTraceNumber", typeof(long), "gcPaymentDate", typeof(DateTime),
                "gcAmount", typeof(decimal), "gcAppliedAmount", typeof(decimal));
            return Result.Success;
        }

        public Result LoadPaymentDetails(ArrayList payKeys, string filter) { return Fill(Database.RowsIn("Payment", "PaymentKey", payKeys)); }
    }

    /// <summary>What an adjustment and a deposit adjustment have alike; their tables have the same columns.</summary>
    public abstract class AdjustmentRecord : Record
    {
        protected AdjustmentRecord(string table, string keyColumn) : base(table, keyColumn) { }
        public IEmployee AdjustedBy { get { return Ref<Employee>("AdjustedByKey"); } }
        public DateTime AdjustmentDateTime { get { return Date("AdjustmentDateTime"); } }
        public ICodeValue Reason { get { return new CodeValue(Str("Reason"), Str("ReasonDescription")); } }
        public IComments Comments { get { return new CodeValue(Str("Comments"), ""); } }

        /// <summary>The adjustment's row of the adjustment tables; applied and other amounts are totalled by the caller.</summary>
        internal Dictionary<string, object> Details()
        {
            return new Dictionary<string, object>
            {
                { "gcAdjustmentKey", Key }, { "gcAdjustmentType", Str("AdjustmentType") }, { "gcReason", Str("ReasonDescription") },
                { "gcCreditAmount", Dec("Amount") }, { "gcAppliedAmount", 0m }, { "gcAppliedAdjustmentAmount", 0m }, { "gcOtherAmount", 0m },
                { "gcStatus", Str("Status") }, { "gcStatusBy", Str("StatusBy") }, { "gcStatusDate", Date("StatusDate") },
                { "gcIsFullyPaid", Bool("IsFullyPaid") ? "Y" : "N" }
            };
        }
    }

    public class Adjustment : AdjustmentRecord, IAdjustment
    {
        public Adjustment() : base("Adjustment", "AdjustmentKey") { }
        public int AdjustmentKey { get { return Key; } }
        public ICodeValue AdjustmentTypeSetup { get { return new CodeValue(Str("AdjustmentType"), ""); } }
    }

    public class DepositAdjustment : AdjustmentRecord, IDepositAdjustment
    {
        public DepositAdjustment() : base("DepositAdjustment", "DepositAdjustmentKey") { }
        public int DepositAdjustmentKey { get { return Key; } }
    }

    /// <summary>Adjustments loaded by key, with their rows as a table.</summary>
    public abstract class AdjustmentRecordCollection<T> : RecordCollection<T> where T : AdjustmentRecord, new()
    {
        private readonly string m_table;

        protected AdjustmentRecordCollection(string table) { m_table = table; }

        protected Result LoadDetails(ArrayList adjustmentKeys, ref DataTable table)
        {
            Fill(Database.RowsIn(m_table, m_table + "Key", adjustmentKeys));
            table = Database.Project(table, Items.Select(a => a.Details()),
                "gcAdjustmentKey", typeof(int), "gcAdjustmentType", typeof(string), "gcReason", typeof(string), "gcCreditAmount", typeof(decimal),
                "gcAppliedAmount", typeof(decimal), "gcAppliedAdjustmentAmount", typeof(decimal), "gcOtherAmount", typeof(decimal),
                "gcStatus", typeof(string), "gcStatusBy", typeof(string), "gcStatusDate", typeof(DateTime), "gcIsFullyPaid", typeof(string));
            return Result.Success;
        }
    }

    public class AdjustmentCollection : AdjustmentRecordCollection<Adjustment>, IAdjustmentCollection
    {
        public AdjustmentCollection() : base("Adjustment") { }

        public Result LoadAdjustmentDetails(ArrayList adjustmentKeys, ref DataTable table) { return LoadDetails(adjustmentKeys, ref table); }

        public Result LoadAdjustmentDetailsForLineItem(ArrayList adjustmentKeys, ref DataTable table) { return LoadDetails(adjustmentKeys, ref table); }
    }

    public class DepositAdjustmentCollection : AdjustmentRecordCollection<DepositAdjustment>, IDepositAdjustmentCollection
    {
        public DepositAdjustmentCollection() : base("DepositAdjustment") { }

        public Result LoadDepositAdjustmentDetailsForLineItem(ArrayList adjustmentKeys, ref DataTable table) { return LoadDetails(adjustmentKeys, ref table); }

        public Result LoadDepositAdjustmentDetails(ArrayList adjustmentKeys, ref DataTable table) { return LoadDetails(adjustmentKeys, ref table); }
    }

    public class DepositCharge : Record, IDepositCharge
    {
        public DepositCharge() : base("DepositCharge", "DepositChargeKey") { }
        public int DepositChargeKey { get { return Key; } }
        public decimal Amount { get { return Dec("Amount"); } }
        public string Description { get { return Str("Description"); } }
    }

    public class DepositChargeCollection : RecordCollection<DepositCharge>, IDepositChargeCollection
    {
        public Result LoadDepositChargesDetails(ArrayList depositChargeKeys) { return Fill(Database.RowsIn("DepositCharge", "DepositChargeKey", depositChargeKeys)); }
    }

    public class OneoffCharge : Record, IOneoffCharge
    {
        public OneoffCharge() : base("OneoffCharge", "OneoffChargeKey") { }
        public int OneoffChargeKey { get { return Key; } }
        public decimal Subtotal { get { return Dec("Subtotal"); } }
        public ILineItemSetup LineItemSetup { get { return Ref<LineItemSetup>("LineItemSetupKey"); } }
        public double Quantity { get { return Dbl("Quantity"); } }
        public decimal Amount { get { return Dec("Amount"); } }
        public string UnitOfMeasure { get { return Str("UnitOfMeasure"); } }
    }

    public class OneoffChargeCollection : RecordCollection<OneoffCharge>, IOneoffChargeCollection
    {
        public Result LoadOneoffChargesDetails(ArrayList oneoffChargeKeys) { return Fill(Database.RowsIn("OneoffCharge", "OneoffChargeKey", oneoffChargeKeys)); }
    }

    /// <summary>An account transaction, keyed by its transaction number.</summary>
    public class AccountTransaction : Record, IAccountTransaction
    {
        public AccountTransaction() : base("AccountTransaction", "TransactionNumber") { }
        public IPayment Payment { get { return Ref<Payment>("PaymentKey"); } }
        public IAccountTransaction ReferenceTransaction { get { return Ref<AccountTransaction>("ReferenceTransactionNumber"); } }
        public long TransactionNumber { get { return LongKey; } }
        public TransactionDesignator TransactionDesignator { get { return Enum<TransactionDesignator>("TransactionDesignator"); } }
        public TransactionType TransactionType { get { return Enum<TransactionType>("TransactionType"); } }
        public IAdjustment Adjustment { get { return Ref<Adjustment>("AdjustmentKey"); } }
        public decimal Amount { get { return Dec("Amount"); } }
        public IOneoffCharge OneoffCharge { get { return Ref<OneoffCharge>("OneoffChargeKey"); } }
        public IFee ApplicationFee { get { return Ref<Fee>("ApplicationFeeKey"); } }

        /// <summary>The amount this transaction applied of the adjustment (designator Applied), else zero.</summary>
        public Result GetAppliedAmount(int adjustmentKey, ref decimal amount)
        {
            amount = Adjustment.AdjustmentKey == adjustmentKey && TransactionDesignator == TransactionDesignator.Applied ? Amount : 0m;
            return Result.Success;
        }

        /// <summary>The amount this transaction took of the adjustment other than by applying it, else zero.</summary>
        public Result GetOtherAmountForAdjustments(int adjustmentKey, ref decimal amount)
        {
            amount = Adjustment.AdjustmentKey == adjustmentKey && TransactionDesignator != TransactionDesignator.Applied ? Amount : 0m;
            return Result.Success;
        }
    }

    /// <summary>The transactions of the line item the collection belongs to, from the table of T.</summary>
    public abstract class LineItemTransactionCollection<T> : RecordCollection<T> where T : Record, new()
    {
        private readonly string m_table;
        private readonly long m_lineItemKey;

        protected LineItemTransactionCollection(string table, long lineItemKey)
        {
            m_table = table;
            m_lineItemKey = lineItemKey;
            Load();
        }

        public Result Load() { return Fill(Database.Rows(m_table, "LineItemKey", m_lineItemKey)); }
    }

    public class AccountTransactionCollection : LineItemTransactionCollection<AccountTransaction>, IAccountTransactionCollection
    {
        public AccountTransactionCollection() : this(0) { }

        internal AccountTransactionCollection(long lineItemKey) : base("AccountTransaction", lineItemKey) { }

        public decimal GetSumTransactionsForLineItem() { return Items.Sum(t => t.Amount); }

        public Result LoadBillTransactionsForAdjustment(ArrayList transactionNumbers)
        {
            return Fill(Database.RowsIn("AccountTransaction", "TransactionNumber", transactionNumbers));
        }

        /// <summary>The penalty charges and payments on the line items of the account, one table row each.</summary>
        public Result LoadTransactionsForPenalty(ArrayList lineItemKeys, int accountKey, ref DataSetPager pager)
        {
            IEnumerable<Dictionary<string, object>> rows = Database.RowsIn("AccountTransaction", "LineItemKey", lineItemKeys)
                .Where(row => Database.Int(row, "PenaltyKey") > 1)
                .Select(row => new { Row = row, LineItem = (LineItem)new LineItem().Attach(Database.Str(row, "LineItemKey")) })
                .Where(t => t.LineItem.Bill.Account.AccountKey == accountKey)
                .Select(t => new Dictionary<string, object>
                {
                    { "LineItemKey", t.LineItem.LineItemKey }, { "LineItem", t.LineItem.LineItemSetup.Code },
                    { "PAYKEY", Math.Max(1, Database.Int(t.Row, "PaymentKey")) }, { "TRANAMT", Database.Dec(t.Row, "Amount") },
                    { "TRANSACTIONTYPE", Database.Int(t.Row, "TransactionType") }, { "PENALTYKEY", Database.Int(t.Row, "PenaltyKey") }
                });
            DataTablePager table = (DataTablePager)Database.Project(new DataTablePager(), rows, "LineItemKey", typeof(long), "LineItem", typeof(string),
                "PAYKEY", typeof(int), "TRANAMT", typeof(decimal), "TRANSACTIONTYPE", typeof(int), "PENALTYKEY", typeof(int));
            pager = new DataSetPager();
            pager.DataSet.Tables.Add(table);
            pager.Tables.Add(table);
            return Result.Success;
        }
    }

    /// <summary>A deposit transaction, keyed by its transaction number.</summary>
    public class DepositTransaction : Record, IDepositTransaction
    {
        public DepositTransaction() : base("DepositTransaction", "DepositTransactionNumber") { }
        public IPayment Payment { get { return Ref<Payment>("PaymentKey"); } }
        public IDepositAdjustment DepositAdjustment { get { return Ref<DepositAdjustment>("DepositAdjustmentKey"); } }
        public IFee ApplicationFee { get { return Ref<Fee>("ApplicationFeeKey"); } }
        public IDepositCharge DepositCharge { get { return Ref<DepositCharge>("DepositChargeKey"); } }
    }

    public class DepositTransactionCollection : LineItemTransactionCollection<DepositTransaction>, IDepositTransactionCollection
    {
        public DepositTransactionCollection() : this(0) { }

        internal DepositTransactionCollection(long lineItemKey) : base("DepositTransaction", lineItemKey) { }
    }

    public class Dispute : Record, IDispute
    {
        public Dispute() : base("Dispute", "DisputeKey") { }
        public int DisputeKey { get { return Key; } }
        public IEmployee AssignedTo { get { return Ref<Employee>("AssignedToKey"); } }
        public string DisputeCode { get { return Str("DisputeCode"); } }
        public DateTime DisputeDateTime { get { return Date("DisputeDateTime"); } }
        public DateTime AssignedDateTime { get { return Date("AssignedDateTime"); } }

        public Result Clear()
        {
            KeyText = "";
            return Result.Success;
        }

        public Result CopyFrom(object source)
        {
            Attach(((Dispute)source).Row);
            return Result.Success;
        }
    }

    public class DisputeCollection : RecordCollection<Dispute>, IDisputeCollection
    {
        /// <summary>The disputes of the bill as a whole, not of one of its line items.</summary>
        public Result LoadDisputedBillItem(int billKey)
        {
            return Fill(Database.Rows("Dispute", "BillKey", billKey).Where(row => Database.Int(row, "LineItemKey") <= 1));
        }

        public Result LoadDisputedLineItem(long lineItemKey) { return Fill(Database.Rows("Dispute", "LineItemKey", lineItemKey)); }
    }

    public class Penalty : Record, IPenalty
    {
        public Penalty() : base("Penalty", "PenaltyKey") { }
        public int PenaltyKey { get { return Key; } }
    }

    public class AccountActivity : Record, IAccountActivity
    {
        public AccountActivity() : base("AccountActivity", "AccountActivityKey") { }
        public IPenalty Penalty { get { return Ref<Penalty>("PenaltyKey"); } }
    }

    public class AccountActivityCollection : RecordCollection<AccountActivity>, IAccountActivityCollection
    {
        public Result LoadAccountActivityDetails(int lineItemSetupKey, int billKey)
        {
            return Fill(Database.Rows("AccountActivity", "BillKey", billKey).Where(row => Database.Int(row, "LineItemSetupKey") == lineItemSetupKey));
        }
    }

    /// <summary>A stage of a line item's penalty, with its frequency, held in one row.</summary>
    public class LineItemPenaltyStage : Record, ILineItemPenaltyStage, IPenaltyFrequency
    {
        public LineItemPenaltyStage() : base("LineItemPenaltyStage", "LineItemPenaltyStageKey") { }
        public decimal PenaltyAmount { get { return Dec("PenaltyAmount"); } }
        public DateTime PenaltyDate { get { return Date("PenaltyDate"); } }
        public IPenaltyFrequency PenaltyFrequency { get { return this; } }
        public decimal LineItemAmount { get { return Dec("LineItemAmount"); } }
        public int LineItemPenaltyStageKey { get { return Key; } }
        public int DailyNumberOfDays { get { return Int("DailyNumberOfDays"); } }
        public object FrequencyType { get { return Str("FrequencyType"); } }
        public int NumberOfDays { get { return Int("NumberOfDays"); } }
        public decimal FlatAmount { get { return Dec("FlatAmount"); } }
        public decimal PenaltyPercentage { get { return Dec("PenaltyPercentage"); } }
    }

    public class PenaltyTable : Record, IPenaltyTable
    {
        public PenaltyTable() : base("PenaltyTable", "PenaltyTableKey") { }
        public int PenaltyTableKey { get { return Key; } }
        public ICodeValue PenaltyCode { get { return new CodeValue(Str("PenaltyCode"), ""); } }
        public DateTime EffectiveDate { get { return Date("EffectiveDate"); } }
    }

    public class PenaltyTableDetail : Record, IPenaltyTableDetail
    {
        public PenaltyTableDetail() : base("PenaltyTableDetail", "PenaltyTableDetailKey") { }
        public string NodeSource { get { return Str("NodeSource"); } }
        public string NodeName { get { return Str("NodeName"); } }
        public bool IsDailyInterest { get { return Bool("IsDailyInterest"); } }
        public decimal MinAmount { get { return Dec("MinAmount"); } }
        public decimal MaxAmount { get { return Dec("MaxAmount"); } }
        public DateTime EffectiveDate { get { return Date("EffectiveDate"); } }
    }

    public class PenaltyTableDetailCollection : IPenaltyTableDetailCollection
    {
        /// <summary>The rows of the named list (a table of the database) in the given table's columns.</summary>
        public Result LoadAccountAddressOrServiceList(string listName, ref DataTable table)
        {
            DataTable list = Database.Table(listName);
            if (list == null) return new Result(this, (long)ErrorCodes.NoDataFound, ResultSeverity.Error, "No list " + listName + ".");
            table = Database.Project(table, list.Rows.Cast<DataRow>().Select(row => list.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => row[c])));
            return Result.Success;
        }
    }

    /// <summary>A penalty that the penalty line item charged to another line item, keyed by its penalty run.</summary>
    public class LineItemPenalty : Record, ILineItemPenalty
    {
        public LineItemPenalty() : base("LineItemPenalty", "LineItemPenaltyKey") { }
        public ILineItem LineItem { get { return Ref<LineItem>("LineItemKey"); } }
        public IEnumerable LineItemPenaltyStages { get { return Children<LineItemPenaltyStage>("LineItemPenaltyStage"); } }
        public IPenaltyTable PenaltyTable { get { return Ref<PenaltyTable>("PenaltyTableKey"); } }
        public IPenaltyTableDetail PenaltyTableDetail { get { return Ref<PenaltyTableDetail>("PenaltyTableDetailKey"); } }
        public decimal PenaltyAmount { get { return Dec("PenaltyAmount"); } }
    }

    public class LineItemPenaltyCollection : RecordCollection<LineItemPenalty>, ILineItemPenaltyCollection
    {
        public Result LoadPenalizeLineItems(ArrayList penaltyKeys, int accountKey)
        {
            Result result = Fill(Database.RowsIn("LineItemPenalty", "PenaltyKey", penaltyKeys));
            foreach (LineItemPenalty penalty in Items.Where(p => p.LineItem.Bill.Account.AccountKey != accountKey).ToList()) Remove(penalty);
            return result;
        }

        public Result LoadPenaltyLineItems(ArrayList penaltyKeys, long lineItemKey)
        {
            return Fill(Database.RowsIn("LineItemPenalty", "PenaltyKey", penaltyKeys).Where(row => Database.Long(row, "LineItemKey") == lineItemKey));
        }
    }

    public class Refund : Record, IRefund
    {
        public Refund() : base("Refund", "RefundKey") { }
        public int RefundKey { get { return Key; } }
    }

    public class RefundItem : Record, IRefundItem
    {
        public RefundItem() : base("RefundItem", "RefundItemKey") { }
        public IAdjustment Adjustment { get { return Ref<Adjustment>("AdjustmentKey"); } }
        public IPayment Payment { get { return Ref<Payment>("PaymentKey"); } }
        public IDepositCharge DepositCharge { get { return Ref<DepositCharge>("DepositChargeKey"); } }
        public decimal Amount { get { return Dec("Amount"); } }
        public IRefund Refund { get { return Ref<Refund>("RefundKey"); } }
    }

    /// <summary>The items a refund line item refunded.</summary>
    public class RefundItemCollection : RecordCollection<RefundItem>, IRefundItemCollection
    {
        public Result LoadRefundItems(long lineItemKey) { return Fill(Database.Rows("RefundItem", "LineItemKey", lineItemKey)); }

        public int Refund { get { return Count == 0 ? 0 : Items.First().Refund.RefundKey; } }
    }
}
