/*
 * Gives the tests a SQLite database file next to the test binaries. Reset deletes the file and
 * rebuilds it by running Transfer.sql, and Execute runs any SQL text on a new connection.
 */
using System;
using System.IO;
using Mono.Data.Sqlite;

namespace Transfer.Tests
{
    /// <summary>
    /// The tests' SQLite database (connection string "SQL" of App.config), made afresh from the
    /// schema that ships with 004.
    /// </summary>
    public static class TestDb
    {
        public static readonly string Path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Transfer.Tests.db");

        public static void Reset()
        {
            // Pooled connections may still hold the file open, so the pools are cleared before the
            // file is deleted.
            SqliteConnection.ClearAllPools();
            File.Delete(Path);
            Execute(File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Transfer.sql")));
        }

        public static void Execute(string sql)
        {
            // Each call opens and disposes its own connection, so nothing stays open between
            // calls.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
