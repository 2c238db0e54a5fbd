/*
 * Shared data-access base class in which subclasses supply the connection type, the default
 * connection-string name and the mapping between rows and entities, while Find and Insert build
 * the SQL from tableName and primaryKey. Every call opens its own connection through
 * OpenConnection. That method chooses DbConfigName or the default name, looks the name up in the
 * configuration's connection strings and opens the connection. The connection, command and reader
 * are disposed before each call returns, so no state is shared between calls apart from the two
 * names and DbConfigName.
 */
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Text;

namespace MELNEMEX.Framework.ControlUtil
{
    /// <summary>
    /// 数据访问层的公共基类,各数据库的基类只提供连接
    /// </summary>
    public abstract class AbstractBaseDAL<T> : IBaseDAL<T>
    {
        /// <summary>
        /// Both names are written into the SQL text as they are, without quoting, so they must be
        /// names the database accepts in that form.
        /// </summary>
        protected string tableName;
        protected string primaryKey;

        /// <summary>
        /// BaseBLL.Init sets this after it creates the DAL. When it is null or empty,
        /// OpenConnection falls back to DefaultDbConfigName.
        /// </summary>
        public string DbConfigName { get; set; }

        protected AbstractBaseDAL(string tableName, string primaryKey)
        {
            this.tableName = tableName;
            this.primaryKey = primaryKey;
        }

        /// <summary>
        /// DbConfigName为空时使用的连接字符串名称
        /// </summary>
        protected abstract string DefaultDbConfigName { get; }

        protected abstract DbConnection CreateConnection(string connectionString);

        /// <summary>
        /// Find calls this with the reader already on the current row. It must read only that row
        /// and must not call Read itself, or Find would skip rows.
        /// </summary>
        protected abstract T DataReaderToEntity(IDataReader dataReader);

        /// <summary>
        /// In Insert, each key becomes both a column name and an @-parameter name, and each value
        /// becomes that parameter's value.
        /// </summary>
        protected abstract Hashtable GetHashByEntity(T obj);

        public virtual Dictionary<string, string> GetColumnNameAlias()
        {
            return new Dictionary<string, string>();
        }

        protected DbConnection OpenConnection()
        {
            // For example, a BaseDALSQL subclass with DbConfigName unset looks up "sqlserver". A
            // missing entry throws before any connection object is created.
            string name = string.IsNullOrEmpty(DbConfigName) ? DefaultDbConfigName : DbConfigName;
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
            {
                throw new ConfigurationErrorsException("未配置连接字符串: " + name);
            }
            DbConnection connection = CreateConnection(settings.ConnectionString);
            // The connection is opened here, so callers receive a live connection and only have to
            // dispose it.
            connection.Open();
            return connection;
        }

        public virtual List<T> Find(string condition, string orderBy)
        {
            string sql = "SELECT * FROM " + tableName;
            if (!string.IsNullOrEmpty(condition))
            {
                // condition is added after WHERE exactly as given and is left out when it is
                // empty. For example, table T, key ID, condition "Age > 3" and an empty orderBy
                // give SELECT * FROM T WHERE Age > 3 ORDER BY ID.
                sql += " WHERE " + condition;
            }
            // ORDER BY is always present and falls back to the primary key, so the rows always
            // come back in a defined order.
            sql += " ORDER BY " + (string.IsNullOrEmpty(orderBy) ? primaryKey : orderBy);

            List<T> list = new List<T>();
            using (DbConnection connection = OpenConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // One entity is added per row. When no row matches, the list is empty
                        // rather than null.
                        list.Add(DataReaderToEntity(reader));
                    }
                }
            }
            return list;
        }

        public virtual bool Insert(T obj)
        {
            Hashtable hash = GetHashByEntity(obj);
            StringBuilder fields = new StringBuilder();
            StringBuilder values = new StringBuilder();
            using (DbConnection connection = OpenConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                foreach (DictionaryEntry item in hash)
                {
                    string field = item.Key.ToString();
                    // A comma goes only before the second and later items. Both lists are built in
                    // the same pass, so column i always pairs with placeholder i even though
                    // Hashtable order is unspecified. For example, {Name, Age} gives (Name,Age)
                    // VALUES (@Name,@Age) or the same pair in the reverse order.
                    fields.Append(fields.Length == 0 ? "" : ",").Append(field);
                    values.Append(values.Length == 0 ? "" : ",").Append("@").Append(field);
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@" + field;
                    // A null entry is sent as DBNull.Value so that the column is written as SQL
                    // NULL.
                    parameter.Value = item.Value ?? System.DBNull.Value;
                    command.Parameters.Add(parameter);
                }
                command.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName, fields, values);
                // Returns true when at least one row was affected.
                return command.ExecuteNonQuery() > 0;
            }
        }
    }
}
