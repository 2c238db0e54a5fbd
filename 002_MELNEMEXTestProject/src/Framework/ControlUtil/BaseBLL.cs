/*
 * Chooses the data-access implementation at run time. Init reads ComponentDbType from appSettings
 * and maps it to a DAL namespace segment. It then rewrites the BLL's full type name into the
 * DAL's, creates that type by reflection from the named assembly and hands it the
 * connection-string name. Subclasses must call Init before they use baseDal, which stays null
 * until then.
 */
using System.Configuration;
using System.Reflection;

namespace MELNEMEX.Framework.ControlUtil
{
    /// <summary>
    /// 业务层基类:按配置的数据库类型(appSettings的ComponentDbType)创建对应的DAL
    /// </summary>
    public class BaseBLL<T>
    {
        /// <summary>
        /// 当前数据库类型的数据访问对象
        /// </summary>
        protected IBaseDAL<T> baseDal = null;

        /// <summary>
        /// 将BLL全名中的bllPrefix换成数据库类型的DAL目录("DALSQL."、"DALSQLite."),从dalAssemblyName程序集创建DAL
        /// </summary>
        protected void Init(string bllFullName, string dalAssemblyName, string dbConfigName, string bllPrefix)
        {
            string dbType = ConfigurationManager.AppSettings["ComponentDbType"];
            string dalPrefix;
            // The match ignores case. A missing setting is treated as an empty string and, like
            // any other unknown value, throws.
            switch ((dbType ?? "").ToLower())
            {
                case "sqlserver":
                    dalPrefix = "DALSQL.";
                    break;
                case "sqlite":
                    dalPrefix = "DALSQLite.";
                    break;
                default:
                    throw new ConfigurationErrorsException("ComponentDbType不支持: " + dbType);
            }

            // Replace changes every occurrence of bllPrefix. For example, "X.BLL.Customer" with
            // bllPrefix "BLL." and ComponentDbType "sqlite" gives "X.DALSQLite.Customer".
            string dalFullName = bllFullName.Replace(bllPrefix, dalPrefix);
            baseDal = (IBaseDAL<T>)Assembly.Load(dalAssemblyName).CreateInstance(dalFullName);
            // The connection-string name is assigned right after creation, before any query can
            // run.
            baseDal.DbConfigName = dbConfigName;
        }
    }
}
