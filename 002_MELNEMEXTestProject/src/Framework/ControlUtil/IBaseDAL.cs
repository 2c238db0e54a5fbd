using System.Collections.Generic;

namespace MELNEMEX.Framework.ControlUtil
{
    /// <summary>
    /// 数据访问层的通用接口
    /// </summary>
    public interface IBaseDAL<T>
    {
        /// <summary>
        /// 连接字符串的配置名称,为空时使用数据库类型的默认配置
        /// </summary>
        string DbConfigName { get; set; }

        /// <summary>
        /// 按条件查询
        /// </summary>
        List<T> Find(string condition, string orderBy);

        /// <summary>
        /// 插入一条记录
        /// </summary>
        bool Insert(T obj);

        /// <summary>
        /// 字段的显示名称
        /// </summary>
        Dictionary<string, string> GetColumnNameAlias();
    }
}
