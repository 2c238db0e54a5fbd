/*
 * Answers customer name searches by building a LIKE filter and passing it to the data layer that
 * the base class's Init sets up from this type's name and assembly.
 */
using System;
using System.Collections.Generic;
using MELNEMEX.TestProject.Entity;
using System.Reflection;
using MELNEMEX.Framework.ControlUtil;

namespace MELNEMEX.TestProject.BLL
{
    /// <summary>
    /// 表T_Customer的数据访问BLL类:BaseBLL<CustomerInfo>
    /// </summary>
    public class Customer : BaseBLL<CustomerInfo>
    {
        /// <summary>
        /// 构造函数:初始化dataName和assembly名称及dal和bll的工厂文件的命名空间
        /// </summary>
        public Customer()
        {
            this.Init(this.GetType().FullName, Assembly.GetExecutingAssembly().GetName().Name, null, "BLL.");
        }

        public List<CustomerInfo> FindByName(string name)
        {
            // Doubling each single quote keeps the text inside the SQL literal, so a'b becomes
            // a''b; a null name makes string.Format insert nothing, giving '%%'.
            string safeName = name == null ? null : name.Replace("'", "''");
            var whereCondition = string.Format("Name like '%{0}%' ", safeName);
            return this.baseDal.Find(whereCondition, null);
        }
    }
}
