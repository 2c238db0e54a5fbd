/*
 * Runs DbHelper's statement builders and executors against a SQLite database that is reset for
 * each test. It covers insert, keyed load and update of ReceiveConfig, all-or-nothing
 * transactions, the exact SQL text the builders produce, and single-object and scalar queries over
 * TransferMap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ChinaCustoms.Framework.DeluxeWorks.Library.Data.Builder;
using CommonUtility;
using Transfer.DataObjects;
using Xunit;

namespace Transfer.Tests
{
    /// <summary>
    /// DbHelper's statements run on the SQLite database made from the schema.
    /// </summary>
    public class DbHelperTests
    {
        public DbHelperTests()
        {
            // A new instance per test means every test gets a freshly reset database.
            TestDb.Reset();
        }

        [Fact]
        public void InsertLoadWithKeyAndUpdate()
        {
            DateTime time = new DateTime(2024, 5, 6, 7, 8, 9);
            // The quote in Summary checks that values are escaped; the time and bool check that
            // they come back with the same value.
            DbHelper.Insert(new ReceiveConfig { ResourceID = "R1", Uri = "QM@IN", Level = 2, LastTimeQuery = time, Valid = true, Summary = "O'Brien" });

            ReceiveConfig loaded = new ReceiveConfig { ResourceID = "R1" };
            DbHelper.LoadWithKey(loaded);
            Assert.Equal(new object[] { "QM@IN", 2, time, true, "O'Brien" }, new object[] { loaded.Uri, loaded.Level, loaded.LastTimeQuery, loaded.Valid, loaded.Summary });

            loaded.Valid = false;
            loaded.Summary = null;
            // Update returns the number of affected rows; a null Summary must be stored as NULL
            // while untouched columns keep their values.
            Assert.Equal(1, DbHelper.Update(loaded));
            ReceiveConfig again = new ReceiveConfig { ResourceID = "R1" };
            DbHelper.LoadWithKey(again);
            Assert.False(again.Valid);
            Assert.Null(again.Summary);
            Assert.Equal("QM@IN", again.Uri);
        }

        [Fact]
        public void TransactionIsAllOrNothing()
        {
            string insert = "INSERT INTO SendConfig (ResourceID, Valid) VALUES ('{0}', 1)";
            // The returned count is the sum of rows affected by every statement.
            Assert.Equal(2, DbHelper.ExecuteNoQueryTransaction(new List<string> { string.Format(insert, "S1"), string.Format(insert, "S2") }));

            // The third statement repeats a key: the first two must not stay.
            Assert.ThrowsAny<Exception>(() => DbHelper.ExecuteNoQueryTransaction(
                new List<string> { string.Format(insert, "S3"), string.Format(insert, "S4"), string.Format(insert, "S1") }));
            // S3 and S4 were rolled back with the failing statement, so only S1 and S2 remain.
            Assert.Equal("2", DbHelper.ExecuteScalarToString("SELECT COUNT(*) FROM SendConfig"));
        }
            [Fact]
        public void SqlBuilders()
        {
            // Quotes are doubled, AND and OR wrap their parts in spaced parentheses, and with no
            // where or order the builder uses 1=1 and ORDER BY ResourceID.
            Assert.Equal("('a','O''B')", DbHelper.GetInListString(new List<string> { "a", "O'B" }));
            Assert.Equal(" ( a=1 AND  ( b=2 OR c=3 )  ) ", DbHelper.GetAndString("a=1", DbHelper.GetOrString("b=2", "c=3")));
            Assert.Equal("DELETE FROM SendConfig WHERE ResourceID = 'S''1'", DbHelper.GetDeleteString(new SendConfig { ResourceID = "S'1" }));
            Assert.Equal("SELECT TOP(1) * FROM Log WHERE  1=1  ORDER BY  ResourceID ", DbHelper.GetSelectTopOneString("Log", null, null));

            WhereSqlClauseBuilder where = new WhereSqlClauseBuilder();
            where.AppendItem("LogTime", new DateTime(2024, 1, 2, 3, 4, 5), ">=");
            where.AppendItem("Valid", true);
            OrderBySqlClauseBuilder order = new OrderBySqlClauseBuilder();
            order.AppendItem("LogTime", FieldSortDirection.Descending);
            order.AppendItem("ResourceID", FieldSortDirection.Ascending);
            // Dates are written with milliseconds and booleans as 1 or 0.
            Assert.Equal("SELECT TOP(1) * FROM Log WHERE LogTime >= '2024-01-02 03:04:05.000' AND Valid = 1 ORDER BY LogTime DESC, ResourceID ASC",
                DbHelper.GetSelectTopOneString("Log", where, order));
            // Every non-key column is set in the order the expected text shows; unset strings
            // become NULL and an unset bool becomes 0.
            Assert.Equal("UPDATE SendConfig SET HandlerType = NULL, MessageEncoding = NULL, Summary = NULL, Uri = 'U', Valid = 0, VersionType = NULL WHERE ResourceID = 'S1'",
                DbHelper.GetUpdateString(new SendConfig { ResourceID = "S1", Uri = "U" }));
        }

        [Fact]
        public void TopOneAndScalars()
        {
            DbHelper.Insert(new TransferMap { ResourceID = "M2", Sender = "A", Valid = true });
            DbHelper.Insert(new TransferMap { ResourceID = "M1", Sender = "A", Valid = true });
            DbHelper.Insert(new TransferMap { ResourceID = "M0", Sender = "B", Valid = true });

            WhereSqlClauseBuilder where = new WhereSqlClauseBuilder();
            where.AppendItem(TransferMap.SENDER, "A");
            // M1 comes back rather than M2, which was inserted first, consistent with the default
            // ORDER BY ResourceID.
            Assert.Equal("M1", DbHelper.ExecuteObject<TransferMap>(where).ResourceID);
            where.AppendItem(TransferMap.VALID, false);
            // When no row matches, ExecuteObject returns an empty object, not null.
            Assert.Null(DbHelper.ExecuteObject<TransferMap>(where).ResourceID);

            Assert.Equal("B", DbHelper.ExecuteObject<TransferMap>("SELECT * FROM TransferMap WHERE ResourceID = 'M0'").Sender);
            // Three maps were inserted, and TransferMapExtend shows three rows.
            Assert.Equal(3, DbHelper.ExecuteDataTable("SELECT * FROM TransferMapExtend").Rows.Count);
            // A NULL scalar reads back as an empty string.
            Assert.Equal(string.Empty, DbHelper.ExecuteScalarToString("SELECT Summary FROM TransferMap WHERE ResourceID = 'M0'"));
            Assert.Equal(1, DbHelper.ExecuteNoQuery(DbHelper.GetDeleteString(new TransferMap { ResourceID = "M0" })));
            // SQLite's COUNT comes back as a long.
            Assert.Equal(2L, DbHelper.ExecuteScalar("SELECT COUNT(*) FROM TransferMap"));
        }
    }
}
