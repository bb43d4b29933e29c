// Stand-in for the host application's rate table and CDR business objects (Welririx.Resources.RateTable,
// Welririx.CDR), read from the database (one XML data file). Not the product's code.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Resources.RateTable
{
    /// <summary>A detail of a rate table; its steps are RateTableStep rows.</summary>
    public class RateTableDetail : Record, IRateTableDetail
    {
        public RateTableDetail() : base("RateTableDetail", "RateTableDetailKey") { }
        public string NodeSource { get { return Str("NodeSource"); } }
        public string NodeName { get { return Str("NodeName"); } }
        public RateTableRateType RateType { get { return Enum<RateTableRateType>("RateType"); } }
        public int RateTableDetailKey { get { return Key; } }
        public string UOM { get { return Str("UOM"); } }
        public bool IsProrateBase { get { return Bool("IsProrateBase"); } }
        public bool IsProrateSteps { get { return Bool("IsProrateSteps"); } }
        public bool UseOverage { get { return Bool("UseOverage"); } }
        public IRateTableSetup RateTableSetup { get { return Ref<RateTableSetup>("RateTableSetupKey"); } }
        public DateTime EffectiveDate { get { return Date("EffectiveDate"); } }
        public RateDetailParentValue ParentValue { get { return Enum<RateDetailParentValue>("ParentValue"); } }
        public IRateTableDetail Branch { get { return Ref<RateTableDetail>("BranchKey"); } }

        public double GetStepUsage(int step) { return Database.Dbl(Step(step), "Usage"); }
        public decimal GetStepRate(int step) { return Database.Dec(Step(step), "Rate"); }

        private DataRow Step(int step)
        {
            return Database.Rows("RateTableStep", "RateTableDetailKey", Key).FirstOrDefault(row => Database.Int(row, "Step") == step);
        }
    }

    /// <summary>A rate table setup with its rate code, held in one row.</summary>
    public class RateTableSetup : Record, IRateTableSetup, IRateTable, IRateCode
    {
        public RateTableSetup() : base("RateTableSetup", "RateTableSetupKey") { }
        public DateTime EffectiveDate { get { return Date("EffectiveDate"); } }
        IRateCode IRateTableSetup.RateCode { get { return this; } }
        IRateCode IRateTable.RateCode { get { return this; } }
        public int RateTableSetupKey { get { return Key; } }
        public string RateCode { get { return Str("RateCode"); } }
        public RateCodeType CodeType { get { return Enum<RateCodeType>("CodeType"); } }
    }

    public class CalculationTable : Record, ICalculationTable
    {
        public CalculationTable() : base("CalculationTable", "CalculationTableKey") { }
        public long CalculationTableKey { get { return LongKey; } }
        public IRateTable RateTable { get { return Ref<RateTableSetup>("RateTableSetupKey"); } }
        public bool FormulaUsed { get { return Bool("FormulaUsed"); } }
        public bool FormulaLast { get { return Bool("FormulaLast"); } }
        public string FormulaName { get { return Str("FormulaName"); } }
        public decimal FormulaInput { get { return Dec("FormulaInput"); } }
        public decimal FormulaOutput { get { return Dec("FormulaOutput"); } }
        public bool Prorated { get { return Bool("Prorated"); } }
        public int UsageDays { get { return Int("UsageDays"); } }
        public int CycleDays { get { return Int("CycleDays"); } }
        public bool MaximumUsed { get { return Bool("MaximumUsed"); } }
        public decimal MaximumCharge { get { return Dec("MaximumCharge"); } }
        public bool MinimumUsed { get { return Bool("MinimumUsed"); } }
        public decimal MinimumCharge { get { return Dec("MinimumCharge"); } }
    }

    public class RateTableDetailCollection : IRateTableDetailCollection
    {
        /// <summary>The display names of the node sources of a rate code type, from the CommonSource table.</summary>
        public Result LoadCommonSourceList(RateCodeType codeType, ref DataTable table)
        {
            table = Database.Project(table, Database.Rows("CommonSource", "CodeType", codeType.ToString()).Select(row => new Dictionary<string, object>
                {
                    { "gcNodeSource", Database.Str(row, "NodeSource") }, { "gcCommonSource", Database.Str(row, "Name") }
                }), "gcNodeSource", typeof(string), "gcCommonSource", typeof(string));
            return Result.Success;
        }
    }
}

namespace Welririx.CDR
{
    public class Application : Record, IApplication
    {
        public Application() : base("Application", "ApplicationKey") { }
        public int ApplicationKey { get { return Key; } }
        public string ApplicationNumber { get { return Str("ApplicationNumber"); } }
    }

    /// <summary>An application fee.</summary>
    public class Fee : Record, IFee
    {
        public Fee() : base("ApplicationFee", "ApplicationFeeKey") { }

        public int ApplicationFeeKey { get { return Key; } set { KeyText = value.ToString(); } }

        /// <summary>Loads the fee; a key with no fee gives a "no data found" result that is not a failure.</summary>
        public Result LoadByKey()
        {
            Result result = LoadRow();
            return IsLoaded ? result : new Result(this, (long)ErrorCodes.NoDataFound, ResultSeverity.Debug, "No application fee " + ApplicationFeeKey + ".");
        }

        public CDRProductFamily CDRProductFamily { get { return Enum<CDRProductFamily>("CDRProductFamily"); } }
        public IApplication Application { get { return Ref<Application>("ApplicationKey"); } }
        public bool IsLoaded { get { return Row != null; } }
        public DateTime AppliedDateTime { get { return Date("AppliedDateTime"); } }
        public double Quantity { get { return Dbl("Quantity"); } }
    }

    /// <summary>An application of a CDR product family, found by the operatives on its table.</summary>
    public abstract class ProductApplication : Record
    {
        protected ProductApplication(string table, string keyColumn) : base(table, keyColumn) { }

        public Result Load(Core.Data.DBOperativeCollection operatives)
        {
            DataRow row = operatives.FirstRow();
            if (row == null) return new Result(this, (long)ErrorCodes.NoDataFound, ResultSeverity.Error, GetType().Name + " not found.");
            Attach(row);
            return Result.Success;
        }
    }
}

namespace Welririx.CDR.BusinessLicense
{
    public class LicenseApplication : ProductApplication, ILicenseApplication
    {
        public LicenseApplication() : base("LicenseApplication", "LicenseKey") { }
        public int LicenseKey { get { return Key; } }
    }
}

namespace Welririx.CDR.Building
{
    public class BuildingApplication : ProductApplication, IBuildingApplication
    {
        public BuildingApplication() : base("BuildingApplication", "BuildingApplicationKey") { }
        public int BuildingApplicationKey { get { return Key; } }
    }
}

namespace Welririx.CDR.Use
{
    public class UseApplication : ProductApplication, IUseApplication
    {
        public UseApplication() : base("UseApplication", "UseApplicationKey") { }
        public int UseApplicationKey { get { return Key; } }
    }
}

namespace Welririx.CDR.CodeEnforcement
{
    public class Case : ProductApplication, ICase
    {
        public Case() : base("Case", "CaseKey") { }
        public int CaseKey { get { return Key; } }
    }
}

namespace Welririx.CDR.Planning
{
    public class PlanningApplication : ProductApplication, IPlanningApplication
    {
        public PlanningApplication() : base("PlanningApplication", "PlanningApplicationKey") { }
        public int PlanningApplicationKey { get { return Key; } }
    }
}

namespace Welririx.CDR.Project
{
    public class ProjectApplication : ProductApplication, IProjectApplication
    {
        public ProjectApplication() : base("ProjectApplication", "ProjectApplicationKey") { }
        public int ProjectApplicationKey { get { return Key; } }
    }
}

namespace Welririx.CDR.TradeLicense
{
    public class TradeLicense : ProductApplication, ITradeLicense
    {
        public TradeLicense() : base("TradeLicense", "TradeLicenseKey") { }
        public int TradeLicenseKey { get { return Key; } }
    }
}
