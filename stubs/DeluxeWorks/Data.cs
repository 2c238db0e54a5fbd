// Stand-in for the DeluxeWorks library's Data namespace (not served). The code's statements are
// written in T-SQL for SQL Server, which has no server here: Database runs them on SQLite
// (Mono.Data.Sqlite) and rewrites only what SQLite lacks: "SELECT TOP(n) ..." becomes
// "SELECT ... LIMIT n" and WITH(NOLOCK) is dropped.
namespace ChinaCustoms.Framework.DeluxeWorks.Library.Data
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Text.RegularExpressions;
    using System.Transactions;

    using Mono.Data.Sqlite;

    /// <summary>
    /// An open connection to the database that a connection string of the app config names.
    /// Opened inside a TransactionScope, the connection joins the ambient transaction: its
    /// statements commit or roll back with it, and it is closed when the transaction ends.
    /// </summary>
    public class DbContext : IDisposable
    {
        private readonly SqliteConnection connection;

        private readonly bool enlisted;

        private DbContext(string connectionString)
        {
            // Mono.Data.Sqlite's own enlistment fails once the connection is closed before the
            // scope completes, so the context enlists itself.
            this.connection = new SqliteConnection(connectionString.TrimEnd(';') + ";Enlist=N");
            this.connection.Open();
            Transaction ambient = Transaction.Current;
            if (ambient != null)
            {
                ambient.EnlistVolatile(new Enlistment(this.connection), EnlistmentOptions.None);
                this.enlisted = true;
            }
        }

        public SqliteConnection Connection
        {
            get { return this.connection; }
        }

        public static DbContext GetContext(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
            {
                throw new ConfigurationErrorsException("No connection string named " + name);
            }
            return new DbContext(settings.ConnectionString);
        }

        public void Dispose()
        {
            if (!this.enlisted)
            {
                this.connection.Dispose();
            }
        }

        private class Enlistment : IEnlistmentNotification
        {
            private readonly SqliteConnection connection;

            private readonly SqliteTransaction transaction;

            public Enlistment(SqliteConnection connection)
            {
                this.connection = connection;
                this.transaction = connection.BeginTransaction();
            }

            public void Prepare(PreparingEnlistment preparingEnlistment)
            {
                preparingEnlistment.Prepared();
            }

            public void Commit(System.Transactions.Enlistment enlistment)
            {
                this.transaction.Commit();
                this.connection.Dispose();
                enlistment.Done();
            }

            public void Rollback(System.Transactions.Enlistment enlistment)
            {
                this.transaction.Rollback();
                this.connection.Dispose();
                enlistment.Done();
            }

            public void InDoubt(System.Transactions.Enlistment enlistment)
            {
                this.connection.Dispose();
                enlistment.Done();
            }
        }
    }

    public static class DatabaseFactory
    {
        public static Database Create(DbContext context)
        {
            return new Database(context);
        }
    }

    /// <summary>
    /// Runs statements on the context's connection.
    /// </summary>
    public class Database
    {
        private static readonly Regex Top = new Regex(@"\bSELECT\s+TOP\s*\(\s*(\d+)\s*\)", RegexOptions.IgnoreCase);

        private static readonly Regex NoLock = new Regex(@"\s*WITH\s*\(\s*NOLOCK\s*\)", RegexOptions.IgnoreCase);

        private readonly DbContext context;

        public Database(DbContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Rewrites the T-SQL that SQLite lacks.
        /// </summary>
        public static string ToSqlite(string sqlString)
        {
            string sql = NoLock.Replace(sqlString, string.Empty);
            Match top = Top.Match(sql);
            if (top.Success)
            {
                sql = Top.Replace(sql, "SELECT") + " LIMIT " + top.Groups[1].Value;
            }
            return sql;
        }

        private SqliteCommand CreateCommand(CommandType commandType, string sqlString)
        {
            SqliteCommand command = this.context.Connection.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = ToSqlite(sqlString);
            return command;
        }

        public DataSet ExecuteDataSet(CommandType commandType, string sqlString)
        {
            DataSet dataSet = new DataSet();
            using (SqliteCommand command = this.CreateCommand(commandType, sqlString))
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
            {
                adapter.Fill(dataSet);
            }
            return dataSet;
        }

        /// <summary>
        /// Runs a text statement; its result sets take the given table names in turn.
        /// </summary>
        public DataSet ExecuteDataSet(string sqlString, string[] tableNames)
        {
            DataSet dataSet = this.ExecuteDataSet(CommandType.Text, sqlString);
            for (int i = 0; i < tableNames.Length && i < dataSet.Tables.Count; i++)
            {
                dataSet.Tables[i].TableName = tableNames[i];
            }
            return dataSet;
        }

        public int ExecuteNonQuery(CommandType commandType, string sqlString)
        {
            using (SqliteCommand command = this.CreateCommand(commandType, sqlString))
            {
                return command.ExecuteNonQuery();
            }
        }

        public IDataReader ExecuteReader(CommandType commandType, string sqlString)
        {
            return this.CreateCommand(commandType, sqlString).ExecuteReader();
        }

        public object ExecuteScalar(CommandType commandType, string sqlString)
        {
            using (SqliteCommand command = this.CreateCommand(commandType, sqlString))
            {
                return command.ExecuteScalar();
            }
        }
    }
}
