// Stand-in for the host application's core framework (Welririx.Core): results, conversions,
// defaults, the server application object, the current user, messages and units of measure.
// It is not the product's code; it holds only what the Line Item info viewer calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;

namespace Welririx.Core
{
    public enum ResultSeverity { Success, Debug, Error, Critical }

    public enum ErrorCodes { CoreGeneric = 1, NoDataFound = 100 }

    /// <summary>The outcome of a call: every message added to it, with its severity.</summary>
    public class Result
    {
        private readonly List<string> m_messages = new List<string>();
        private ResultSeverity m_severity = ResultSeverity.Success;
        private bool m_noDataFound;

        private Result() { }

        public Result(object source, long code, ResultSeverity severity, string message)
        {
            m_severity = severity;
            m_noDataFound = code == (long)ErrorCodes.NoDataFound;
            m_messages.Add(severity + " " + code + " (" + (source == null ? "" : source.GetType().Name) + "): " + message);
        }

        public static Result Success { get { return new Result(); } }

        /// <summary>True while no message of Error severity or worse was added.</summary>
        public bool IsSuccess { get { return m_severity < ResultSeverity.Error; } }

        public bool IsNoDataFound { get { return m_noDataFound; } }

        public static Result operator +(Result left, Result right)
        {
            Result sum = new Result();
            foreach (Result part in new[] { left, right })
            {
                if (part == null) continue;
                sum.m_messages.AddRange(part.m_messages);
                if (part.m_severity > sum.m_severity) sum.m_severity = part.m_severity;
                sum.m_noDataFound |= part.m_noDataFound;
            }
            return sum;
        }

        public override string ToString()
        {
            return m_messages.Count > 0 ? m_severity + " | " + string.Join("; ", m_messages) : "Success";
        }
    }

    /// <summary>Lenient conversions: a value that does not convert gives the type's default.</summary>
    public static class Converter
    {
        public static string CastToString(object value)
        {
            return value == null || value is DBNull ? Business.NullDefault.StringDefault : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public static int CastToInt(object value) { return (int)CastToDecimal(value); }

        public static long CastToLong(object value) { return (long)CastToDecimal(value); }

        public static double CastToDouble(object value) { return (double)CastToDecimal(value); }

        public static decimal ConvertToDecimal(object value) { return CastToDecimal(value); }

        private static decimal CastToDecimal(object value)
        {
            decimal result;
            if (value is IConvertible && !(value is string) && !(value is DBNull))
            {
                try { return Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
                catch (SystemException) { return 0m; }
            }
            return decimal.TryParse(CastToString(value), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0m;
        }
    }

    /// <summary>The server application: components by moniker, strings, configuration.</summary>
    public static class ServerApplication
    {
        private static readonly LocalStrings s_strings = new LocalStrings();
        private static readonly UnitsOfMeasureConfig s_units = new UnitsOfMeasureConfig();
        private static readonly SysConfig s_sysConfig = new SysConfig();

        /// <summary>Creates the component whose full type name is the moniker, or null when there is none.</summary>
        public static object NewComponent(string moniker, UserContext user)
        {
            foreach (Assembly assembly in Database.Assemblies())
            {
                Type type = assembly.GetType(moniker, false);
                if (type != null && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    object component = Activator.CreateInstance(type);
                    Welririx.UI.Web.InfoViewerApplet applet = component as Welririx.UI.Web.InfoViewerApplet;
                    if (applet != null) applet.CurrentUser = user;
                    return component;
                }
            }
            return null;
        }

        /// <summary>Creates the component that implements T: IRefundItemCollection gives RefundItemCollection.</summary>
        public static T NewComponent<T>(UserContext user) where T : class
        {
            return NewComponent(typeof(T).Namespace + "." + typeof(T).Name.Substring(1), user) as T;
        }

        public static DateTime GetDateNow() { return DateTime.Now; }

        public static SchemaLoader GetSchemaLoader(object provider) { return new SchemaLoader(); }

        public static LocalStrings Strings { get { return s_strings; } }

        public static UnitsOfMeasureConfig UnitsOfMeasureConfig { get { return s_units; } }

        public static SysConfig SysConfig { get { return s_sysConfig; } }
    }

    /// <summary>Message texts of an applet, from the resource that ships in the applet's assembly.</summary>
    public class LocalStrings
    {
        /// <summary>Replaces the text by the owner's message of that id; an id it has no text for leaves the text as it was.</summary>
        public Result LoadLocalString(ref string text, object owner, string stringId)
        {
            try
            {
                string found = new ResourceManager(owner.GetType()).GetString(stringId, CultureInfo.CurrentUICulture);
                if (found != null) text = found;
                return Result.Success;
            }
            catch (MissingManifestResourceException ex)
            {
                return new Result(this, (long)ErrorCodes.CoreGeneric, ResultSeverity.Error, ex.Message);
            }
        }
    }

    public class SysConfig
    {
        public string FormatToShortDateString(DateTime date) { return date.ToShortDateString(); }
    }

    /// <summary>The signed-in user of the data file: the access ids granted to it.</summary>
    public class UserContext
    {
        private readonly HashSet<int> m_access;

        public UserContext(IEnumerable<int> accessIds) { m_access = new HashSet<int>(accessIds); }

        public bool HasAccess(int accessId) { return m_access.Contains(accessId); }

        /// <summary>Licence check of the host: no licence is granted here.</summary>
        public bool HasLicense(string license) { return false; }

        /// <summary>The database the user works on.</summary>
        public object GetProvider() { return Database.Data; }
    }

    /// <summary>Units of measure by the names the data uses, from its UnitOfMeasure table.</summary>
    public class UnitsOfMeasureConfig
    {
        public object GetAreaUnit(string uom) { return Unit(typeof(UnitsNet.Units.AreaUnit), "AREA", uom); }

        public object GetVolumeUnit(string uom) { return Unit(typeof(UnitsNet.Units.VolumeUnit), "VOLUME", uom); }

        /// <summary>Unit names of one kind (AREA, VOLUME), each with its unit.</summary>
        public IDictionary GetUnits(string kind)
        {
            Hashtable units = new Hashtable();
            foreach (DataRow row in Database.Rows("UnitOfMeasure", "Kind", kind))
                units[Database.Str(row, "Name")] = Database.Str(row, "Unit");
            return units;
        }

        private object Unit(Type enumType, string kind, string uom)
        {
            object unit = GetUnits(kind)[uom ?? ""];
            if (unit == null) throw new ArgumentException("Unknown " + kind.ToLower() + " unit '" + uom + "'");
            return Enum.Parse(enumType, (string)unit);
        }
    }

    public static class UnitOfMeasure
    {
        public static double Convert(double value, object fromUnit, object toUnit)
        {
            return UnitsNet.UnitConverter.Convert(value, (Enum)fromUnit, (Enum)toUnit);
        }
    }
}

namespace Welririx.Core.Business
{
    public static class NullDefault
    {
        public static readonly int IntDefault = 0;
        public static readonly long LongDefault = 0L;
        public static readonly string StringDefault = "";
        public static readonly bool BoolDefault = false;
        public static readonly decimal DecimalDefault = 0m;
        public static readonly double DoubleDefault = 0d;
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
    }
}

namespace Welririx.Core.ConfigurationNew.Derived.RateTable
{
    public class RateTableConfig
    {
        public enum MeterSizeProcessingMode { ByService, MultiMeterSize, ConvertUnits }
    }
}
