using System;
using System.Configuration;
using System.IO;
using Mono.Data.Sqlite;
using MELNEMEX.TestProject.Entity;

// Inserts two customers into the SQLite file of the "sqlite" connection string (beside the exe;
// the table is made from T_Customer.sql when the file has none) and finds customers by part of a name
// (the first argument, "Zhang" by default) through BLL.Customer.
class Program
{
    static void Main(string[] args)
    {
        string name = args.Length > 0 ? args[0] : "Zhang";
        using (var connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["sqlite"].ConnectionString))
        using (var command = connection.CreateCommand())
        {
            connection.Open();
            command.CommandText = "SELECT count(*) FROM sqlite_master WHERE name = 'T_Customer'";
            if (Convert.ToInt32(command.ExecuteScalar()) == 0)
            {
                command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "T_Customer.sql"));
                command.ExecuteNonQuery();
            }
        }

        var dal = MELNEMEX.TestProject.DALSQLite.Customer.Instance;
        dal.Insert(new CustomerInfo { ID = Guid.NewGuid().ToString(), Name = "Zhang San", Age = 30, Creator = "example", CreateTime = DateTime.Now });
        dal.Insert(new CustomerInfo { ID = Guid.NewGuid().ToString(), Name = "Li Si", Age = 41, Creator = "example", CreateTime = DateTime.Now });

        foreach (CustomerInfo c in new MELNEMEX.TestProject.BLL.Customer().FindByName(name))
        {
            Console.WriteLine("{0}  {1}  {2}  {3}  {4:yyyy-MM-dd HH:mm:ss}", c.ID, c.Name, c.Age, c.Creator, c.CreateTime);
        }
    }
}
