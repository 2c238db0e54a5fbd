/*
 * SQLite version of AbstractBaseDAL: it creates a Mono.Data.Sqlite SqliteConnection and supplies
 * "sqlite" as the connection-string name to use when DbConfigName is empty.
 */
using System.Data.Common;
using Mono.Data.Sqlite;

namespace MELNEMEX.Framework.ControlUtil
{
    /// <summary>
    /// SQLite数据访问基类,默认连接字符串名称为"sqlite"
    /// </summary>
    public abstract class BaseDALSQLite<T> : AbstractBaseDAL<T>
    {
        protected BaseDALSQLite(string tableName, string primaryKey)
            : base(tableName, primaryKey)
        {
        }

        protected override string DefaultDbConfigName
        {
            get { return "sqlite"; }
        }

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new SqliteConnection(connectionString);
        }
    }
}
