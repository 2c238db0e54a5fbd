/*
 * Wraps an IDataReader so that each typed getter looks a column up by name on the reader's current
 * row. A DBNull value becomes null, 0 or DateTime.MinValue, and any other value is converted with
 * Convert.
 */
using System;
using System.Data;

namespace MELNEMEX.Framework.Commons
{
    /// <summary>
    /// 按列名读取IDataReader的值,列值为DBNull时返回该类型的默认值
    /// </summary>
    public class SmartDataReader
    {
        /// <summary>
        /// The wrapped reader is never advanced or disposed here, so the caller must call Read to
        /// position it on a row before using any getter.
        /// </summary>
        private IDataReader reader;

        public SmartDataReader(IDataReader reader)
        {
            this.reader = reader;
        }

        public string GetString(string column)
        {
            object value = reader[column];
            return value == DBNull.Value ? null : Convert.ToString(value);
        }

        public int GetInt32(string column)
        {
            object value = reader[column];
            return value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public DateTime GetDateTime(string column)
        {
            object value = reader[column];
            return value == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(value);
        }
    }
}
