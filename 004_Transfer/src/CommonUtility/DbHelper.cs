using System;
using System.Collections.Generic;
using System.Data;
using System.Transactions;
using ChinaCustoms.Framework.DeluxeWorks.Library.Data;
using ChinaCustoms.Framework.DeluxeWorks.Library.Data.Builder;
using ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping;

namespace CommonUtility
{
    /// <summary>
    /// 数据库帮助类
    /// </summary>
    public class DbHelper
    {
        /// <summary>
        /// The and s string
        /// </summary>
        public const string And = " AND ";
        /// <summary>
        /// The and string
        /// </summary>
        private const string andFormat = " ( {0} AND {1} ) ";
        /// <summary>
        /// The count s string
        /// </summary>
        public const string Count = " COUNT ";
        /// <summary>
        /// The count string
        /// </summary>
        public const string CountFormat = " COUNT({0}) ";
        /// <summary>
        /// The default null where string
        /// </summary>
        public const string DefaultNullWhereString = " 1!=1 ";
        /// <summary>
        /// The default order by string
        /// </summary>
        public const string DefaultOrderByString = " ResourceID ";
        /// <summary>
        /// The default select string
        /// </summary>
        public const string DefaultSelectString = " * ";
        /// <summary>
        /// The default where string
        /// </summary>
        public const string DefaultWhereString = " 1=1 ";
        /// <summary>
        /// The delete format
        /// </summary>
        private const string deleteFormat = "DELETE FROM {0} WHERE {1}";
        /// <summary>
        /// The in string
        /// </summary>
        public const string In = " IN ";
        /// <summary>
        /// The in format
        /// </summary>
        private const string inFormat = "('{0}')";
        /// <summary>
        /// The insert format
        /// </summary>
        private const string insertFormat = "INSERT INTO {0} {1}";
        /// <summary>
        /// The like
        /// </summary>
        public const string Like = " LIKE ";
        /// <summary>
        /// The or s string
        /// </summary>
        public const string Or = " OR ";
        /// <summary>
        /// The or string
        /// </summary>
        private const string orFormat = " ( {0} OR {1} ) ";
        /// <summary>
        /// The select format
        /// </summary>
        private const string selectFormat = "SELECT * FROM {0} WHERE {1}";
        /// <summary>
        /// The select top one format
        /// </summary>
        private const string selectTopOneFormat = "SELECT TOP(1) * FROM {0} WHERE {1} ORDER BY {2}";
        /// <summary>
        /// The SQL name
        /// </summary>
        private const string sqlName = "SQL";
        /// <summary>
        /// The sum string
        /// </summary>
        public const string Sum = " SUM ";
        /// <summary>
        /// The sum string string
        /// </summary>
        public const string SumFormat = " SUM({0}) ";
        /// <summary>
        /// The update format
        /// </summary>
        private const string updateFormat = "UPDATE {0} SET {1} WHERE {2}";
        /// <summary>
        /// The valid string string
        /// </summary>
        public const string ValidString = " Valid = 1 ";
        /// <summary>
        /// The wildcard
        /// </summary>
        public const string Wildcard = "%";
        /// <summary>
        /// The defau lt date
        /// </summary>
        public static readonly DateTime DefaultDate = new DateTime(1900, 1, 1);
        /// <summary>
        /// The SQL builder
        /// </summary>
        public static ISqlBuilder SqlBuilder = TSqlBuilder.Instance;

        /// <summary>
        /// Datas to object.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns>T.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static T DataToObject<T>(DataRow row) where T : IDBObject, new()
        {
            // This method is Synchronized, and so are the other Synchronized static methods here.
            // They lock on the DbHelper type, so all such calls from every thread run one at a
            // time.
            T objectInfo = new T();
            ORMapping.DataRowToObject(row, objectInfo);
            return objectInfo;
        }

        /// <summary>
        /// Executes the data set.
        /// </summary>
        /// <param name="sqlString">The SQL string.</param>
        /// <returns>DataSet.</returns>
        public static DataSet ExecuteDataSet(string sqlString)
        {
            using (DbContext context = DbContext.GetContext(sqlName))
            {
                Database database = DatabaseFactory.Create(context);
                return database.ExecuteDataSet(CommandType.Text, sqlString);
            }
        }

        /// <summary>
        /// 返回数据表结果
        /// </summary>
        /// <param name="sqlString">sql</param>
        /// <returns></returns>
        public static DataTable ExecuteDataTable(string sqlString)
        {
            using (DbContext context = DbContext.GetContext(sqlName))
            {
                Database database = DatabaseFactory.Create(context);
                // Tables[0] assumes the statement produced at least one result set.
                return database.ExecuteDataSet(sqlString, new string[0]).Tables[0];
            }
        }

        /// <summary>
        /// Executes the no query.
        /// </summary>
        /// <param name="sqlString">The SQL string.</param>
        /// <returns>System.Int32.</returns>
        public static int ExecuteNoQuery(string sqlString)
        {
            using (DbContext context = DbContext.GetContext(sqlName))
            {
                Database database = DatabaseFactory.Create(context);
                return database.ExecuteNonQuery(CommandType.Text, sqlString);
            }
        }

        /// <summary>
        /// 锁事务执行数据更新
        /// </summary>
        /// <param name="sqlList"></param>
        /// <returns></returns>
        public static int ExecuteNoQueryTransaction(List<string> sqlList)
        {
            // The count starts at DefaultNum and adds each statement's affected rows. For example,
            // statements affecting 2 and 3 rows return 5.
            int effectCount = Define.DefaultNum;

            using (TransactionScope transaction = new TransactionScope())
            {
                // The context is opened inside the TransactionScope so its connection joins the
                // ambient transaction.
                using (DbContext context = DbContext.GetContext(sqlName))
                {
                    Database database = DatabaseFactory.Create(context);

                    foreach (string sqlString in sqlList)
                    {
                        // Statements run in list order. A failing statement throws out of the
                        // loop, so the remaining statements do not run.
                        effectCount += database.ExecuteNonQuery(CommandType.Text, sqlString);
                    }
                }

                // Complete is reached only if every statement succeeded. If an exception skips it,
                // disposing the scope rolls back all the statements.
                transaction.Complete();
            }

            return effectCount;
        }

        /// <summary>
        /// 获取满足条件的一条记录
        /// </summary>
        /// <param name="whereSqlClauseBuilder">The where SQL clause builder.</param>
        /// <returns>T.</returns>
        public static T ExecuteObject<T>(WhereSqlClauseBuilder whereSqlClauseBuilder) where T : IDBObject, new()
        {
            T objectInfo = new T();

            // Passing a null order builder makes the query sort by the default ResourceID column.
            // The target table must therefore have that column. If no row matches, the new object
            // is returned unfilled.
            ExecuteObject(GetSelectTopOneString(objectInfo.TableName, whereSqlClauseBuilder, null), objectInfo);

            return objectInfo;
        }

        /// <summary>
        /// Executes the object.
        /// </summary>
        /// <param name="sqlString">The SQL string.</param>
        /// <returns>T.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static T ExecuteObject<T>(string sqlString) where T : IDBObject, new()
        {
            using (DbContext context = DbContext.GetContext(sqlName))
            {
                Database database = DatabaseFactory.Create(context);
                T objectInfo = new T();

                // The reader is disposed before the context, and the object is mapped while the
                // connection is still open.
                using (IDataReader reader = database.ExecuteReader(CommandType.Text, sqlString))
                {
                    ORMapping.DataReaderToObject(reader, objectInfo);
                }

                return objectInfo;
            }
        }

        /// <summary>
        /// Executes the object.
        /// </summary>
        /// <param name="sqlString">The SQL string.</param>
        /// <param name="objectInfo">The object info.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void ExecuteObject<T>(string sqlString, T objectInfo) where T : IDBObject
        {
            using (DbContext context = DbContext.GetContext(sqlName))
            {
                Database database = DatabaseFactory.Create(context);
                DataSet dataSet = database.ExecuteDataSet(CommandType.Text, sqlString);

                // Only the first row is mapped. When the query returns no rows, objectInfo keeps
                // the values it already had and no error is raised.
                if (!Helper.IsDataEmpty(dataSet))
                {
                    var row = dataSet.Tables[0].Rows[0];
                    ORMapping.DataRowToObject(row, objectInfo);
                }
            }
        }

        /// <summary>
        /// Executes the scalar.
        /// </summary>
        /// <param name="sqlString">The SQL string.</param>
        /// <returns>System.Object.</returns>
        public static object ExecuteScalar(string sqlString)
        {
            using (DbContext context = DbContext.GetContext(sqlName))
            {
                Database database = DatabaseFactory.Create(context);
                return database.ExecuteScalar(CommandType.Text, sqlString);
            }
        }

        /// <summary>
        /// Executes the scalar to string.
        /// </summary>
        /// <param name="sqlString">The SQL string.</param>
        /// <returns>System.String.</returns>
        public static string ExecuteScalarToString(string sqlString)
        {
            using (DbContext context = DbContext.GetContext(sqlName))
            {
                Database database = DatabaseFactory.Create(context);
                var result = database.ExecuteScalar(CommandType.Text, sqlString);

                // Null, DBNull and all-whitespace results become an empty string. Any other value
                // is returned untrimmed.
                if (!Helper.IsDBNull(result) && result.ToString().Trim() != string.Empty)
                {
                    return result.ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 获取与语句部分
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>System.String.</returns>
        public static string GetAndString(string left, string right)
        {
            // The outer parentheses keep the pair grouped when the result is nested into further
            // AND/OR strings. For example, GetAndString("a=1", GetOrString("b=2", "c=3")) gives "
            // ( a=1 AND  ( b=2 OR c=3 )  ) ".
            return string.Format(andFormat, left, right);
        }

        /// <summary>
        /// 获取删除语句
        /// </summary>
        /// <param name="objectInfo">The object info.</param>
        /// <returns>System.String.</returns>
        public static string GetDeleteString<T>(T objectInfo) where T : IDBObject
        {
            // The WHERE clause is built from the object's primary key values, so it targets rows
            // matching those key values.
            return string.Format(deleteFormat, objectInfo.TableName, GetWhereClauseWithPrimaryKey(objectInfo));
        }

        /// <summary>
        /// 获取字符串列表的In子句
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>System.String.</returns>
        public static string GetInListString(List<string> list)
        {
            // The list is copied to an array so the quote escaping does not change the caller's
            // list.
            string[] items = list.ToArray();
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null)
                {
                    // Single quotes are doubled so each value stays inside its literal. For
                    // example, ["a", "O'B"] gives ('a','O''B'). Null items are skipped here, and
                    // string.Join writes them as empty text.
                    items[i] = items[i].Replace("'", "''");
                }
            }

            string listString = string.Join("','", items);
            return string.Format(inFormat, listString);
        }

        /// <summary>
        /// Gets the insert string.
        /// </summary>
        /// <param name="objectInfo">The object info.</param>
        /// <returns>System.String.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static string GetInsertString<T>(T objectInfo) where T : IDBObject
        {
            string columnValuePairSqlClause = ORMapping.GetInsertSqlClauseBuilder(objectInfo).ToSqlString(SqlBuilder);
            return string.Format(insertFormat, objectInfo.TableName, columnValuePairSqlClause);
        }

        /// <summary>
        /// Gets the like after.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns>System.String.</returns>
        public static string GetLikeAfter(string field)
        {
            // The field value is used as is; any % or _ already in it also act as wildcards in
            // LIKE.
            return field + Wildcard;
        }

        /// <summary>
        /// Gets the like before.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns>System.String.</returns>
        public static string GetLikeBefore(string field)
        {
            return Wildcard + field;
        }

        /// <summary>
        /// Gets the like full.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns>System.String.</returns>
        public static string GetLikeFull(string field)
        {
            return Wildcard + field + Wildcard;
        }

        /// <summary>
        /// 获取或语句部分
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>System.String.</returns>
        public static string GetOrString(string left, string right)
        {
            return string.Format(orFormat, left, right);
        }

        /// <summary>
        /// 获取查询语句
        /// </summary>
        /// <param name="objectInfo">The object info.</param>
        /// <returns>System.String.</returns>
        public static string GetSelectString<T>(T objectInfo) where T : IDBObject
        {
            return string.Format(selectFormat, objectInfo.TableName, GetWhereClauseWithPrimaryKey(objectInfo));
        }

        /// <summary>
        /// Gets the select top one string.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="whereSqlClauseBuilder">The where SQL clause builder.</param>
        /// <param name="orderBySqlClauseBuilder">The order by SQL clause builder.</param>
        /// <returns>System.String.</returns>
        public static string GetSelectTopOneString(string tableName, WhereSqlClauseBuilder whereSqlClauseBuilder, OrderBySqlClauseBuilder orderBySqlClauseBuilder)
        {
            string whereClause = string.Empty;

            // An absent where builder becomes " 1=1 ", so the query matches every row and TOP(1)
            // picks the first by order.
            if (Helper.IsNoData(whereSqlClauseBuilder))
            {
                whereClause = DefaultWhereString;
            }
            else
            {
                whereClause = whereSqlClauseBuilder.ToSqlString(SqlBuilder);
            }

            string orderClause = string.Empty;

            // Without an order builder, rows are ordered by ResourceID.
            if (Helper.IsNoData(orderBySqlClauseBuilder))
            {
                orderClause = DefaultOrderByString;
            }
            else
            {
                orderClause = orderBySqlClauseBuilder.ToSqlString(SqlBuilder);
            }

            return string.Format(selectTopOneFormat, tableName, whereClause, orderClause);
        }

        /// <summary>
        /// 获取更新语句
        /// </summary>
        /// <param name="objectInfo">The object info.</param>
        /// <returns>System.String.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static string GetUpdateString<T>(T objectInfo) where T : IDBObject
        {
            string columnValuePairSqlClause = ORMapping.GetUpdateSqlClauseBuilder(objectInfo).ToSqlString(SqlBuilder);
            // The SET part comes from the ORM update clause, and the WHERE part comes from the
            // primary key. Key values in objectInfo must therefore be set before calling.
            return string.Format(updateFormat, objectInfo.TableName, columnValuePairSqlClause, GetWhereClauseWithPrimaryKey(objectInfo));
        }

        /// <summary>
        /// Gets the where clause with primary key.
        /// </summary>
        /// <param name="objectInfo">The object info.</param>
        /// <returns>System.String.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static string GetWhereClauseWithPrimaryKey<T>(T objectInfo) where T : IDBObject
        {
            return ORMapping.GetWhereSqlClauseBuilderByPrimaryKey(objectInfo).ToSqlString(SqlBuilder);
        }

        /// <summary>
        /// Inserts the specified object info.
        /// </summary>
        /// <param name="objectInfo">The object info.</param>
        /// <returns>System.Int32.</returns>
        public static int Insert<T>(T objectInfo) where T : IDBObject
        {
            return ExecuteNoQuery(GetInsertString(objectInfo));
        }

        /// <summary>
        /// 获取满足条件的一条记录
        /// </summary>
        /// <param name="objectInfo">The object info.</param>
        /// <param name="whereSqlClauseBuilder">The where SQL clause builder.</param>
        /// <param name="orderBySqlClauseBuilder">The order by SQL clause builder.</param>
        public static void LoadTopOne<T>(T objectInfo, WhereSqlClauseBuilder whereSqlClauseBuilder, OrderBySqlClauseBuilder orderBySqlClauseBuilder) where T : IDBObject, new()
        {

            // This calls the overload that fills the given objectInfo from the first returned row.
            // The object is left unchanged when no row matches.
            ExecuteObject<T>(GetSelectTopOneString(objectInfo.TableName, whereSqlClauseBuilder, orderBySqlClauseBuilder), objectInfo);
        }

        /// <summary>
        /// Loads the with key.
        /// </summary>
        /// <param name="objectInfo">The object info.</param>
        public static void LoadWithKey<T>(T objectInfo) where T : IDBObject
        {
            // The object's primary key values select the row, and the other properties are
            // overwritten from that row if it exists.
            ExecuteObject(GetSelectString(objectInfo), objectInfo);
        }

        /// <summary>
        /// Updates the specified object info.
        /// </summary>
        /// <param name="objectInfo">The object info.</param>
        /// <returns>System.Int32.</returns>
        public static int Update<T>(T objectInfo) where T : IDBObject
        {
            return ExecuteNoQuery(GetUpdateString(objectInfo));
        }
    }
}
