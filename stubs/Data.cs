// Stand-in for the host application's database and data access layer (Welririx.Core.Data):
// the database is one XML data file read into a DataSet, a table per business object type,
// each row keyed by its <Type>Key column. It is not the product's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
    /// <summary>The database of this run and typed reads of its rows.</summary>
    public static class Database
    {
        private static List<Assembly> s_assemblies;

        public static DataSet Data { get; private set; }

        public static void Load(string dataFile)
        {
            DataSet data = new DataSet("Database");
            data.ReadXml(dataFile);
            Data = data;
        }

        /// <summary>The assemblies of the application: those of its bin folder.</summary>
        public static IEnumerable<Assembly> Assemblies()
        {
            if (s_assemblies == null)
            {
                string bin = AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory;
                s_assemblies = bin.Split(';').Where(Directory.Exists)
                    .SelectMany(dir => Directory.GetFiles(dir, "*.dll"))
                    .Select(file => Assembly.Load(AssemblyName.GetAssemblyName(file))).ToList();
            }
            return s_assemblies;
        }

        public static DataTable Table(string name)
        {
            return Data != null && Data.Tables.Contains(name) ? Data.Tables[name] : null;
        }

        /// <summary>Rows of a table whose column holds the value (compared as text).</summary>
        public static IEnumerable<DataRow> Rows(string table, string column, object value)
        {
            return RowsIn(table, column, new[] { value });
        }

        /// <summary>Rows of a table whose column holds one of the values.</summary>
        public static IEnumerable<DataRow> RowsIn(string table, string column, IEnumerable values)
        {
            DataTable dataTable = Table(table);
            if (dataTable == null || !dataTable.Columns.Contains(column)) return new DataRow[0];
            HashSet<string> wanted = new HashSet<string>(values.Cast<object>().Select(Text));
            return dataTable.Rows.Cast<DataRow>().Where(row => wanted.Contains(Text(row[column]))).ToList();
        }

        public static DataRow Row(string table, string column, object value)
        {
            return Rows(table, column, value).FirstOrDefault();
        }

        public static string Text(object value)
        {
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
        }

        public static string Str(DataRow row, string column)
        {
            return row != null && row.Table.Columns.Contains(column) ? Text(row[column]) : "";
        }

        public static int Int(DataRow row, string column) { return (int)Dec(row, column); }

        public static long Long(DataRow row, string column) { return (long)Dec(row, column); }

        public static double Dbl(DataRow row, string column) { return (double)Dec(row, column); }

        public static decimal Dec(DataRow row, string column) { return Converter.ConvertToDecimal(Str(row, column)); }

        public static bool Bool(DataRow row, string column)
        {
            string text = Str(row, column).ToLowerInvariant();
            return text == "true" || text == "y" || text == "1";
        }

        public static DateTime Date(DataRow row, string column)
        {
            DateTime value;
            return DateTime.TryParse(Str(row, column), CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : DateTime.MinValue;
        }

        public static T Enum<T>(DataRow row, string column) where T : struct
        {
            T value;
            return System.Enum.TryParse(Str(row, column), out value) ? value : default(T);
        }

        /// <summary>Adds a row, its values given by column; missing columns are added as text.</summary>
        public static DataRow Insert(string table, IDictionary<string, object> values)
        {
            DataTable dataTable = Table(table) ?? Data.Tables.Add(table);
            DataRow row = dataTable.NewRow();
            foreach (KeyValuePair<string, object> value in values)
            {
                if (!dataTable.Columns.Contains(value.Key)) dataTable.Columns.Add(value.Key);
                row[value.Key] = value.Value is DateTime ? ((DateTime)value.Value).ToString("s") : Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            }
            dataTable.Rows.Add(row);
            return row;
        }

        /// <summary>The next free key of a table's key column.</summary>
        public static int NextKey(string table, string column)
        {
            DataTable dataTable = Table(table);
            return dataTable == null ? 2 : Math.Max(2, dataTable.Rows.Cast<DataRow>().Select(row => Int(row, column)).DefaultIfEmpty(0).Max() + 1);
        }

        /// <summary>Rows of the table as a new table of the wanted columns, typed as given; values by column of the row.</summary>
        public static DataTable Project(DataTable target, IEnumerable<IDictionary<string, object>> rows, params object[] columns)
        {
            if (target == null) target = new DataTable();
            for (int i = 0; i + 1 < columns.Length; i += 2)
                if (!target.Columns.Contains((string)columns[i])) target.Columns.Add((string)columns[i], (Type)columns[i + 1]);
            foreach (IDictionary<string, object> values in rows)
            {
                DataRow row = target.NewRow();
                foreach (DataColumn column in target.Columns)
                    if (values.ContainsKey(column.ColumnName)) row[column] = values[column.ColumnName] ?? DBNull.Value;
                target.Rows.Add(row);
            }
            return target;
        }
    }

    public enum ComparisonOperator { Equals }

    public enum OrderByDirection { Ascending, Descending }

    /// <summary>A column of the database named by its common id, "Table.Reference.Column".</summary>
    public class IDOperativeByCommonID
    {
        public IDOperativeByCommonID(string product, string commonId) { CommonID = commonId; }

        public IDOperativeByCommonID(string product, string commonId, ComparisonOperator op, object value) : this(product, commonId) { Value = value; }

        public IDOperativeByCommonID(string product, string commonId, OrderByDirection direction) : this(product, commonId) { Direction = direction; }

        internal string CommonID { get; private set; }

        internal object Value { get; private set; }

        internal OrderByDirection Direction { get; private set; }

        /// <summary>Follows the common id from a row of its first table: a part with a &lt;Part&gt;Key column goes to
        /// that row, a part without one stays on the same row (a contact held in the row), the last part is the column.</summary>
        internal object ValueOf(DataRow row)
        {
            string[] parts = CommonID.Split('.');
            for (int i = 1; row != null && i < parts.Length; i++)
            {
                string part = parts[i];
                bool last = i == parts.Length - 1;
                if (last && row.Table.Columns.Contains(part)) return row[part];
                if (row.Table.Columns.Contains(part + "Key"))
                {
                    object key = row[part + "Key"];
                    if (last) return key;
                    string table = SchemaLoader.References.ContainsKey(part) ? SchemaLoader.References[part] : part;
                    row = Database.Row(table, table + "Key", key);
                }
            }
            return DBNull.Value;
        }
    }

    public class DBOperativeCollection : List<IDOperativeByCommonID>
    {
        /// <summary>Rows of the table that hold every compared value.</summary>
        internal IEnumerable<DataRow> Filter(IEnumerable<DataRow> rows)
        {
            return rows.Where(row => this.All(op => Database.Text(op.ValueOf(row)) == Database.Text(op.Value)));
        }

        /// <summary>The rows of the table that the first operative names, filtered by all of them.</summary>
        internal DataRow FirstRow()
        {
            DataTable table = Count == 0 ? null : Database.Table(this[0].CommonID.Split('.')[0]);
            return table == null ? null : Filter(table.Rows.Cast<DataRow>()).FirstOrDefault();
        }
    }

    /// <summary>The tables a select reads: its first table, and those that the common ids of its columns refer to.</summary>
    public class CDBSchema
    {
        internal string RootTable;
    }

    public class SchemaLoader
    {
        /// <summary>References whose table is not named like the reference.</summary>
        internal static readonly Dictionary<string, string> References = new Dictionary<string, string> { { "TransactionBy", "Employee" } };

        /// <summary>The database's column names of the common ids.</summary>
        internal static readonly Dictionary<string, string> Columns = new Dictionary<string, string>
        {
            { "AccountTransaction.TransactionNumber", "TRANNO" },
            { "AccountTransaction.Amount", "AMOUNT" },
            { "AccountTransaction.TransactionDateTime", "TRANDATE" },
            { "DepositTransaction.DepositTransactionNumber", "DEPTRANNO" },
            { "DepositTransaction.TransactionAmount", "AMOUNT" },
            { "DepositTransaction.TransactionDateTime", "TRANDTTM" },
            { "FirstName", "NAMEFIRST" },
            { "LastName", "NAMELAST" },
            { "TransactionType", "TRANSACTIONTYPE" },
            { "TransactionDesignator", "TRANSACTIONDESIGNATOR" }
        };

        public void GenerateSchemaByCommonID(string product, string commonId, ref CDBSchema schema)
        {
            schema = new CDBSchema { RootTable = commonId };
        }

        /// <summary>A joined table: the select follows the references of each column's common id itself.</summary>
        public void AddToSchemaByCommonID(string product, string commonId, ref CDBSchema schema)
        {
            if (schema == null) schema = new CDBSchema { RootTable = commonId.Split('.')[0] };
        }

        internal static string ColumnName(string commonId)
        {
            string last = commonId.Substring(commonId.LastIndexOf('.') + 1);
            return Columns.ContainsKey(commonId) ? Columns[commonId] : Columns.ContainsKey(last) ? Columns[last] : last.ToUpperInvariant();
        }
    }

    public class DataSource
    {
        private CDBSchema m_schema;
        private DataSet m_data;

        public int MaxRecords { get; set; }

        public void Init(CDBSchema schema, object provider)
        {
            m_schema = schema;
            m_data = (DataSet)provider;
        }

        /// <summary>Selects the columns of the rows that hold the compared values, in the given order, as one table.</summary>
        public Result Select_AsSingleTable(DBOperativeCollection select, DBOperativeCollection where, DBOperativeCollection orderBy, ref DataSetPager pager)
        {
            pager = new DataSetPager();
            if (m_schema == null || m_data == null || !m_data.Tables.Contains(m_schema.RootTable))
                return new Result(this, (long)ErrorCodes.CoreGeneric, ResultSeverity.Error, "No table for the schema in Select_AsSingleTable().");

            IEnumerable<DataRow> rows = where.Filter(m_data.Tables[m_schema.RootTable].Rows.Cast<DataRow>());
            foreach (IDOperativeByCommonID order in orderBy)
            {
                Func<DataRow, object> key = row => SortKey(order.ValueOf(row));
                rows = order.Direction == OrderByDirection.Descending ? rows.OrderByDescending(key) : rows.OrderBy(key);
            }
            if (MaxRecords > 0) rows = rows.Take(MaxRecords);

            DataTablePager table = new DataTablePager();
            foreach (IDOperativeByCommonID column in select) table.Columns.Add(SchemaLoader.ColumnName(column.CommonID));
            foreach (DataRow row in rows) table.Rows.Add(select.Select(column => column.ValueOf(row)).ToArray());
            pager.DataSet.Tables.Add(table);
            pager.Tables.Add(table);
            return Result.Success;
        }

        private static object SortKey(object value)
        {
            DateTime date;
            decimal number;
            string text = Database.Text(value);
            if (decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number)) return (double)number;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return (double)date.Ticks;
            return 0d;
        }
    }
}

namespace Welririx.Core.Data.Paging
{
    /// <summary>The tables of a select, each a page of rows.</summary>
    public class DataSetPager
    {
        private readonly DataSet m_dataSet = new DataSet();
        private readonly List<DataTablePager> m_tables = new List<DataTablePager>();

        public List<DataTablePager> Tables { get { return m_tables; } }

        public DataSet DataSet { get { return m_dataSet; } }
    }

    public class DataTablePager : DataTable
    {
    }
}
