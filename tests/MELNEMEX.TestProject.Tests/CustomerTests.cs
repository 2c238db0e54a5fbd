/*
 * Runs the Customer data layer against SQLite, with T_Customer rebuilt from T_Customer.sql before
 * every test. It covers the DAL round trip, the column aliases of both DAL types, the business
 * layer's name search, and which DAL the business layer picks from ComponentDbType. The last check
 * reads the business layer's private baseDal field through reflection, so renaming that field
 * breaks it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using MELNEMEX.Framework.ControlUtil;
using MELNEMEX.TestProject.Entity;
using Mono.Data.Sqlite;
using Xunit;

namespace MELNEMEX.TestProject.Tests
{
    public class CustomerTests
    {
        static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

        // Each test starts on an empty T_Customer made from the shipped schema.
        public CustomerTests()
        {
            // xUnit makes a new instance for each test, so every test starts with an empty table.
            Execute("DROP TABLE IF EXISTS T_Customer; " + File.ReadAllText(Path.Combine(BaseDir, "T_Customer.sql")));
        }

        static void Execute(string sql)
        {
            // Each call opens its own connection from the "sqlite" connection string and can run
            // several statements at once.
            using (var connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["sqlite"].ConnectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        static CustomerInfo NewCustomer(string id, string name)
        {
            // The extra 1234567 ticks add a fraction of a second, so the read-back check also
            // covers sub-second precision.
            return new CustomerInfo { ID = id, Name = name, Age = 33, Creator = "tester", CreateTime = new DateTime(2024, 5, 6, 7, 8, 9).AddTicks(1234567) };
        }

        static object DalOf(BLL.Customer bll)
        {
            return typeof(BaseBLL<CustomerInfo>).GetField("baseDal", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bll);
        }

        [Fact]
        public void InsertedCustomerReadsBackEqual()
        {
            var dal = DALSQLite.Customer.Instance;
            CustomerInfo written = NewCustomer("c1", "Wang Wu");
            Assert.True(dal.Insert(written));

            CustomerInfo read = Assert.Single(dal.Find("ID = 'c1'", null));
            Assert.Equal(written.ID, read.ID);
            Assert.Equal(written.Name, read.Name);
            Assert.Equal(written.Age, read.Age);
            Assert.Equal(written.Creator, read.Creator);
            Assert.Equal(written.CreateTime, read.CreateTime);
        }

        [Fact]
        public void ColumnAliasesNameEveryColumn()
        {
            foreach (IBaseDAL<CustomerInfo> dal in new IBaseDAL<CustomerInfo>[] { new DALSQLite.Customer(), new DALSQL.Customer() })
            {
                var alias = dal.GetColumnNameAlias();
                // Keys must come back in column order for both the SQLite and the SQL DAL.
                Assert.Equal(new[] { "ID", "Name", "Age", "Creator", "CreateTime" }, alias.Keys);
                Assert.Equal("姓名", alias["Name"]);
            }
        }

        [Fact]
        public void FindByNameFindsPartOfNameAndToleratesQuotes()
        {
            var dal = DALSQLite.Customer.Instance;
            dal.Insert(NewCustomer("c1", "Zhang San"));
            dal.Insert(NewCustomer("c2", "Li Si"));
            dal.Insert(NewCustomer("c3", "O'Brien Zhang"));
            var bll = new BLL.Customer();

            // "zhang" matches both c1 and c3, which shows the match is not case sensitive and
            // returns results in ID order; a quote in the search text must not break the query.
            Assert.Equal(new[] { "c1", "c3" }, bll.FindByName("zhang").ConvertAll(c => c.ID));
            Assert.Equal("c3", Assert.Single(bll.FindByName("O'Bri")).ID);
        }

        [Fact]
        public void ComponentDbTypeChoosesTheDataLayer()
        {
            Assert.IsType<DALSQLite.Customer>(DalOf(new BLL.Customer()));

            string config = Path.Combine(BaseDir, "sqlserver.config");
            // App config is read once per AppDomain, so a new domain with its own config file is
            // needed to see the sqlserver setting.
            File.WriteAllText(config, "<configuration><appSettings><add key=\"ComponentDbType\" value=\"sqlserver\" /></appSettings></configuration>");
            AppDomain domain = AppDomain.CreateDomain("sqlserver", null, new AppDomainSetup { ApplicationBase = BaseDir, ConfigurationFile = config });
            try
            {
                // ReportDal runs inside the new domain and passes the DAL type name back as a
                // string through SetData and GetData.
                domain.DoCallBack(ReportDal);
                Assert.Equal(typeof(DALSQL.Customer).FullName, domain.GetData("dal"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void ReportDal()
        {
            AppDomain.CurrentDomain.SetData("dal", DalOf(new BLL.Customer()).GetType().FullName);
        }
    }
}
