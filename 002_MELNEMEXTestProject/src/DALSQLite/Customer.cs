/*
 * Maps CustomerInfo to the T_Customer table, keyed by ID, through the SQLite base class. The
 * column mapping is the same as in the SQL Server version: reader rows become entities, entities
 * become hashtables keyed by column name, and each column gets a caption.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MELNEMEX.TestProject.Entity;
using System.Data;
using MELNEMEX.Framework.Commons;
using MELNEMEX.TestProject.IDAL;

namespace MELNEMEX.TestProject.DALSQLite
{
	/// <summary>
	/// 表T_Customer的数据访问实现类:BaseDALSQLite<CustomerInfo>
	/// </summary>
	public class Customer : MELNEMEX.Framework.ControlUtil.BaseDALSQLite<CustomerInfo>, ICustomer
	{
        /// <summary>
        /// A fresh Customer is returned on each access; nothing is cached.
        /// </summary>
        public static Customer Instance
        {
            get { return new Customer(); }
        }

        /// <summary>
        /// T_Customer is the table and ID its primary key column.
        /// </summary>
        public Customer()
            : base("T_Customer", "ID")
        { 
        }

        protected override CustomerInfo DataReaderToEntity(IDataReader dataReader)
        {
            CustomerInfo entity = new CustomerInfo();
            // Values are looked up by column name, so a renamed column must also be changed here.
            SmartDataReader sdr = new SmartDataReader(dataReader);
            entity.ID = sdr.GetString("ID");
            entity.Name = sdr.GetString("Name");
            // Age is read as an Int32 and later stored in the hashtable boxed as an int.
            entity.Age = sdr.GetInt32("Age");
            entity.Creator = sdr.GetString("Creator");
            entity.CreateTime = sdr.GetDateTime("CreateTime");
            return entity;
        }

        protected override Hashtable GetHashByEntity(CustomerInfo model)
        {
            Hashtable ht = new Hashtable();
            // Each key must appear only once, because Hashtable.Add throws on a duplicate.
            ht.Add("ID", model.ID); 
            ht.Add("Name", model.Name); 
            ht.Add("Age", model.Age); 
            ht.Add("Creator", model.Creator); 
            ht.Add("CreateTime", model.CreateTime); 
            return ht;
        }

        public override Dictionary<string, string> GetColumnNameAlias()
        {
            // The captions are keyed by the same column names used when reading and writing.
            return new Dictionary<string, string>()
            {
                {"ID","编号"}, 
                {"Name","姓名"}, 
                {"Age","年龄"}, 
                {"Creator","创建人"}, 
                {"CreateTime","创建时间"}, 
            };
        }
	} 
}
