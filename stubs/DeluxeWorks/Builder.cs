// Stand-in for the DeluxeWorks library's Data.Builder namespace (not served): builds the where,
// order-by, insert and update parts of T-SQL statements, with values written as literals.
namespace ChinaCustoms.Framework.DeluxeWorks.Library.Data.Builder
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Writes values as literals of one SQL dialect.
    /// </summary>
    public interface ISqlBuilder
    {
        string FormatValue(object value);
    }

    /// <summary>
    /// T-SQL literals: strings quoted with their quotes doubled, bool as 1/0, dates as quoted
    /// yyyy-MM-dd HH:mm:ss.fff, null as NULL, numbers in the invariant culture.
    /// </summary>
    public class TSqlBuilder : ISqlBuilder
    {
        public static readonly TSqlBuilder Instance = new TSqlBuilder();

        public string FormatValue(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return "NULL";
            }
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            if (value is DateTime)
            {
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
            }
            if (value is IConvertible && !(value is string) && !(value is char))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return "'" + value.ToString().Replace("'", "''") + "'";
        }
    }

    public enum FieldSortDirection
    {
        Ascending,
        Descending
    }

    /// <summary>
    /// Items of field, value and operator that a clause is written from.
    /// </summary>
    public abstract class SqlClauseBuilderBase
    {
        protected readonly List<KeyValuePair<string, object>> Items = new List<KeyValuePair<string, object>>();

        protected readonly List<string> Operators = new List<string>();

        protected void Add(string field, object value, string op)
        {
            this.Items.Add(new KeyValuePair<string, object>(field, value));
            this.Operators.Add(op);
        }

        public abstract string ToSqlString(ISqlBuilder sqlBuilder);
    }

    /// <summary>
    /// "field op value" items joined with AND.
    /// </summary>
    public class WhereSqlClauseBuilder : SqlClauseBuilderBase
    {
        public void AppendItem(string field, object value)
        {
            this.AppendItem(field, value, "=");
        }

        public void AppendItem(string field, object value, string op)
        {
            this.Add(field, value, op.Trim());
        }

        public override string ToSqlString(ISqlBuilder sqlBuilder)
        {
            List<string> parts = new List<string>();
            for (int i = 0; i < this.Items.Count; i++)
            {
                parts.Add(string.Format("{0} {1} {2}", this.Items[i].Key, this.Operators[i], sqlBuilder.FormatValue(this.Items[i].Value)));
            }
            return string.Join(" AND ", parts.ToArray());
        }
    }

    /// <summary>
    /// "field ASC|DESC" items joined with commas.
    /// </summary>
    public class OrderBySqlClauseBuilder : SqlClauseBuilderBase
    {
        public void AppendItem(string field, FieldSortDirection direction)
        {
            this.Add(field, null, direction == FieldSortDirection.Ascending ? "ASC" : "DESC");
        }

        public override string ToSqlString(ISqlBuilder sqlBuilder)
        {
            List<string> parts = new List<string>();
            for (int i = 0; i < this.Items.Count; i++)
            {
                parts.Add(this.Items[i].Key + " " + this.Operators[i]);
            }
            return string.Join(", ", parts.ToArray());
        }
    }

    /// <summary>
    /// "(f1, f2) VALUES (v1, v2)".
    /// </summary>
    public class InsertSqlClauseBuilder : SqlClauseBuilderBase
    {
        public void AppendItem(string field, object value)
        {
            this.Add(field, value, null);
        }

        public override string ToSqlString(ISqlBuilder sqlBuilder)
        {
            List<string> fields = new List<string>();
            List<string> values = new List<string>();
            foreach (KeyValuePair<string, object> item in this.Items)
            {
                fields.Add(item.Key);
                values.Add(sqlBuilder.FormatValue(item.Value));
            }
            return string.Format("({0}) VALUES ({1})", string.Join(", ", fields.ToArray()), string.Join(", ", values.ToArray()));
        }
    }

    /// <summary>
    /// "f1 = v1, f2 = v2".
    /// </summary>
    public class UpdateSqlClauseBuilder : SqlClauseBuilderBase
    {
        public void AppendItem(string field, object value)
        {
            this.Add(field, value, "=");
        }

        public override string ToSqlString(ISqlBuilder sqlBuilder)
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> item in this.Items)
            {
                parts.Add(item.Key + " = " + sqlBuilder.FormatValue(item.Value));
            }
            return string.Join(", ", parts.ToArray());
        }
    }
}
