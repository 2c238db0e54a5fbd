/*
 * Maps CustomerInfo to the T_Customer table, keyed by ID, for the SQL Server data layer.
 * DataReaderToEntity builds one entity from the current reader row. GetHashByEntity flattens an
 * entity into a hashtable keyed by column name. GetColumnNameAlias supplies a display caption for
 * each column. The base class holds the table name and key column given by the constructor.
 */
using System.Text;
using System.Data;
using System.Data.SqlClient;
using MELNEMEX.Framework.Commons;
using MELNEMEX.TestProject.Entity;
using MELNEMEX.Framework.ControlUtil;
using MELNEMEX.TestProject.IDAL;
using System.Collections;
using System.Collections.Generic;
namespace MELNEMEX.TestProject.DALSQL
{
	/// <summary>
	/// 表T_Customer的数据访问实现类:BaseDALSQL<CustomerInfo>
	/// </summary>
	public class Customer : BaseDALSQL<CustomerInfo>, ICustomer
	{
        /// <summary>
        /// Every read builds a new object, so callers never share one instance.
        /// </summary>
        public static Customer Instance
        {
            get { return new Customer(); }
        }

        /// <summary>
        /// Both the table name and the key column name go to the base class.
        /// </summary>
        public Customer()
            : base("T_Customer", "ID")
        { 
        }

        protected override CustomerInfo DataReaderToEntity(IDataReader dataReader)
        {
            CustomerInfo entity = new CustomerInfo();
            // Columns are read by name, so these strings must match the table's column names
            // exactly.
            SmartDataReader sdr = new SmartDataReader(dataReader);
            entity.ID = sdr.GetString("ID");
            entity.Name = sdr.GetString("Name");
            entity.Age = sdr.GetInt32("Age");
            entity.Creator = sdr.GetString("Creator");
            entity.CreateTime = sdr.GetDateTime("CreateTime");
            return entity;
        }

        protected override Hashtable GetHashByEntity(CustomerInfo model)
        {
            Hashtable ht = new Hashtable();
            // Hashtable.Add throws on a repeated key; the five keys here are distinct and name the
            // same columns the reader uses.
            ht.Add("ID", model.ID); 
            ht.Add("Name", model.Name); 
            ht.Add("Age", model.Age); 
            ht.Add("Creator", model.Creator); 
            ht.Add("CreateTime", model.CreateTime); 
            return ht;
        }

        public override Dictionary<string, string> GetColumnNameAlias()
        {
            // Keys are the table's column names and values are their Chinese captions.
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
