// Stand-in for the host application's business object base: a business object reads its
// properties from its row in the database (one XML data file, see Database). Not the product's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    /// <summary>A business object on a row of its table; a reference to another object is a &lt;Name&gt;Key column,
    /// and key 1 is the database's "unknown" row.</summary>
    public abstract class Record
    {
        private readonly string m_table, m_keyColumn;
        private string m_key = "";

        protected Record(string table, string keyColumn)
        {
            m_table = table;
            m_keyColumn = keyColumn;
        }

        internal DataRow Row { get; private set; }

        protected string KeyText
        {
            get { return m_key; }
            set { m_key = value; Row = null; }
        }

        /// <summary>Reads the row of the key; an error result when the table has no such row.</summary>
        protected Result LoadRow()
        {
            Row = Database.Row(m_table, m_keyColumn, m_key);
            return Row != null ? Result.Success
                : new Result(this, (long)ErrorCodes.NoDataFound, ResultSeverity.Error, m_table + " " + m_key + " not found.");
        }

        internal Record Attach(DataRow row)
        {
            Row = row;
            m_key = Database.Str(row, m_keyColumn);
            return this;
        }

        internal Record Attach(string key)
        {
            m_key = key;
            Row = Database.Row(m_table, m_keyColumn, key);
            return this;
        }

        protected string Str(string column) { return Database.Str(Row, column); }
        protected int Int(string column) { return Database.Int(Row, column); }
        protected long Long(string column) { return Database.Long(Row, column); }
        protected decimal Dec(string column) { return Database.Dec(Row, column); }
        protected double Dbl(string column) { return Database.Dbl(Row, column); }
        protected bool Bool(string column) { return Database.Bool(Row, column); }
        protected DateTime Date(string column) { return Database.Date(Row, column); }
        protected T Enum<T>(string column) where T : struct { return Database.Enum<T>(Row, column); }
        protected int Key { get { return Converter.CastToInt(m_key); } }
        protected long LongKey { get { return Converter.CastToLong(m_key); } }

        /// <summary>The object the column refers to; an empty reference is the unknown row, key 1.</summary>
        protected T Ref<T>(string column) where T : Record, new()
        {
            string key = Str(column);
            return (T)new T().Attach(key == "" ? "1" : key);
        }

        internal static List<T> List<T>(IEnumerable<DataRow> rows) where T : Record, new()
        {
            return rows.Select(row => (T)new T().Attach(row)).ToList();
        }

        /// <summary>The rows of a child table that refer to this object by its key column.</summary>
        protected List<T> Children<T>(string table) where T : Record, new()
        {
            return List<T>(Database.Rows(table, m_keyColumn, m_key));
        }
    }

    /// <summary>A loaded list of business objects.</summary>
    public class RecordCollection<T> : ArrayList where T : Record, new()
    {
        /// <summary>Replaces the list by the objects of the rows.</summary>
        protected Result Fill(IEnumerable<DataRow> rows)
        {
            Clear();
            AddRange(Record.List<T>(rows));
            return Result.Success;
        }

        protected IEnumerable<T> Items { get { return this.Cast<T>(); } }
    }

    /// <summary>A text held in a row: a code with its description, a comment, a formula or a title.</summary>
    public class CodeValue : Billing.ICodeValue, Billing.IComments, Billing.IFormula, Billing.ITitled
    {
        public CodeValue(string code, string description)
        {
            Code = code;
            Description = description;
        }

        public string Code { get; private set; }
        public string Description { get; private set; }
        public string Text { get { return Code; } }
        public string SourceCode { get { return Code; } }
        public string Title { get { return Code; } }
    }
}
