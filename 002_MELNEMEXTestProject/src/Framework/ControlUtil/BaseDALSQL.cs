/*
 * SQL Server version of AbstractBaseDAL: it creates a SqlConnection for OpenConnection and
 * supplies "sqlserver" as the connection-string name to use when DbConfigName is empty.
 */
using System.Data.Common;
using System.Data.SqlClient;

namespace MELNEMEX.Framework.ControlUtil
{
    /// <summary>
    /// SQL Server数据访问基类,默认连接字符串名称为"sqlserver"
    /// </summary>
    public abstract class BaseDALSQL<T> : AbstractBaseDAL<T>
    {
        protected BaseDALSQL(string tableName, string primaryKey)
            : base(tableName, primaryKey)
        {
        }

        protected override string DefaultDbConfigName
        {
            get { return "sqlserver"; }
        }

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }
    }
}
