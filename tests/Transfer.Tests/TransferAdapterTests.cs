/*
 * Tests TransferAdapter's static queries on a freshly reset database, which the constructor fills
 * with three receive configs, two send configs and three transfer maps. R1 is the only valid
 * config for this machine. M2 and M3 both route R1 for sender A, receiver B and APP, and M1 has
 * the same route but is invalid. The tests cover lookups by key and by route, counts with a
 * fallback on failure, filtered and paged lists, TEXT and VALUE lists for dropdowns, and inserting
 * a log row.
 */
using System;
using System.Data;
using System.Linq;
using CommonUtility;
using Transfer.DAL;
using Transfer.DataObjects;
using Xunit;

namespace Transfer.Tests
{
    /// <summary>
    /// Every TransferAdapter query on a SQLite database made from the schema.
    /// </summary>
    public class TransferAdapterTests
    {
        public TransferAdapterTests()
        {
            TestDb.Reset();
            DbHelper.Insert(new ReceiveConfig { ResourceID = "R1", Uri = "QM@IN1", MachineName = Environment.MachineName, Valid = true, Level = 1 });
            DbHelper.Insert(new ReceiveConfig { ResourceID = "R2", Uri = "QM@IN2", MachineName = Environment.MachineName, Valid = false });
            DbHelper.Insert(new ReceiveConfig { ResourceID = "R3", Uri = "QM@IN3", MachineName = "other-host", Valid = true });
            DbHelper.Insert(new SendConfig { ResourceID = "S1", Uri = "QM@OUT1", Valid = true, VersionType = "V" });
            DbHelper.Insert(new SendConfig { ResourceID = "S2", Uri = "QM@OUT2", Valid = true });
            // Maps are inserted out of key order, so the lookups below must sort by ResourceID
            // rather than return the first row inserted.
            DbHelper.Insert(new TransferMap { ResourceID = "M3", ReceiveConfigID = "R1", SendConfigID = "S2", Sender = "A", Receiver = "B", ApplicationID = "APP", Valid = true });
            DbHelper.Insert(new TransferMap { ResourceID = "M2", ReceiveConfigID = "R1", SendConfigID = "S1", Sender = "A", Receiver = "B", ApplicationID = "APP", Valid = true });
            DbHelper.Insert(new TransferMap { ResourceID = "M1", ReceiveConfigID = "R1", SendConfigID = "S1", Sender = "A", Receiver = "B", ApplicationID = "APP", Valid = false });
        }

        private static string[] Ids(DataTable table)
        {
            // Reads ResourceID from each row in order, so the list tests compare both content and
            // order.
            return table.Rows.Cast<DataRow>().Select(row => (string)row["ResourceID"]).ToArray();
        }

        [Fact]
        public void ConfigsAndMaps()
        {
            Assert.Equal("QM@IN1", TransferAdapter.GetReceiveConfig("R1").Uri);
            Assert.Equal("V", TransferAdapter.GetSendConfig("S1").VersionType);
            // GetSender also finds a send config by its ResourceID.
            Assert.Equal("QM@OUT2", TransferAdapter.GetSender("S2").Uri);
            Assert.Equal("S2", TransferAdapter.GetTransferMap("M3").SendConfigID);

            // The lowest valid ResourceID wins; M1 is not valid.
            Assert.Equal("M2", TransferAdapter.GetTransferMap(TransferAdapter.GetReceiveConfig("R1")).ResourceID);
            Assert.Equal("M2", TransferAdapter.GetTransferMap("A", "B", "APP").ResourceID);

            // No match: the object keeps what it was given.
            ReceiveConfig unknown = TransferAdapter.GetReceiveConfig("nope");
            Assert.Equal("nope", unknown.ResourceID);
            Assert.Null(unknown.Uri);
            // A filter value containing a quote still runs, and with no matching map the result
            // has a null ResourceID.
            Assert.Null(TransferAdapter.GetTransferMap("A", "B", "O'Neil").ResourceID);
        }

        [Fact]
        public void ReceiverListHoldsTheValidConfigsOfThisMachine()
        {
            Assert.Equal(new[] { "R1" }, Ids(TransferAdapter.GetReceiverList()));
        }

        [Fact]
        public void CountsAndTheirFallback()
        {
            // An empty filter counts all three configs, while Valid = 1 counts R1 and R3.
            Assert.Equal(3, TransferAdapter.GetReceiveConfigCount(string.Empty));
            Assert.Equal(2, TransferAdapter.GetReceiveConfigCount("Valid = 1"));
            Assert.Equal(2, TransferAdapter.GetSendConfigCount(null));
            // The extend count accepts a filter on the map's SendConfigID, and only M3 uses S2.
            Assert.Equal(1, TransferAdapter.GetTransferMapExtendCount("SendConfigID = 'S2'"));
            // The generic count takes a table name and counts invalid rows too, so all three maps
            // of R1 are included.
            Assert.Equal(3, TransferAdapter.GetCount("TransferMap", "ReceiveConfigID = 'R1'"));

            // A failing query gives DefaultNum.
            Assert.Equal(Define.DefaultNum, TransferAdapter.GetCount("NoSuchTable", null));
            Assert.Equal(Define.DefaultNum, TransferAdapter.GetReceiveConfigCount("NoSuchColumn = 1"));
        }

        [Fact]
        public void ListsAndPages()
        {
            // Without an order, the lists come back sorted by ResourceID.
            Assert.Equal(new[] { "R1", "R2", "R3" }, Ids(TransferAdapter.GetReceiveConfigList(null, null, 0, 0)));
            Assert.Equal(new[] { "R2", "R1" }, Ids(TransferAdapter.GetReceiveConfigList("MachineName <> 'other-host'", "ResourceID DESC", 0, 0)));
            // Offset 1 with page size 1 skips R1 and keeps R2, while size 0 means no paging.
            Assert.Equal(new[] { "R2" }, Ids(TransferAdapter.GetReceiveConfigList(null, null, 1, 1)));
            // Descending Uri puts QM@OUT2 first, so a first page of size one holds S2.
            Assert.Equal(new[] { "S2" }, Ids(TransferAdapter.GetSendConfigList(null, "Uri DESC", 0, 1)));
            // Offset 1 and size 5 over M1, M2, M3 give the two maps after M1.
            Assert.Equal(new[] { "M2", "M3" }, Ids(TransferAdapter.GetTransferMapExtendList(null, null, 1, 5)));
            Assert.Equal(new[] { "M1", "M2" }, Ids(TransferAdapter.GetList("TransferMap", "SendConfigID = 'S1'", null, 0, 0)));
        }

        [Fact]
        public void DropdownLists()
        {
            // Bound lists take TEXT from Uri and VALUE from ResourceID, and they include invalid
            // rows and those of other machines.
            DataTable receivers = TransferAdapter.GetReceiveConfigListBound();
            Assert.Equal(3, receivers.Rows.Count);
            Assert.Contains(receivers.Rows.Cast<DataRow>(), row => (string)row["TEXT"] == "QM@IN2" && (string)row["VALUE"] == "R2");

            DataTable senders = TransferAdapter.GetSendConfigListBound();
            // Row order is not part of this check, so the texts are sorted first.
            Assert.Equal(new[] { "QM@OUT1", "QM@OUT2" }, senders.Rows.Cast<DataRow>().Select(row => (string)row["TEXT"]).OrderBy(text => text).ToArray());
        }

        [Fact]
        public void LogInsertsARow()
        {
            TransferAdapter.Log(new Log { ResourceID = "L1", ReceiveConfigID = "R1", LogTime = DateTime.Now, MessageHead = "head", TransferState = 2, Summary = "it's" });
            // The quote in the summary is doubled in the SQL literal, so a match shows the text
            // was stored as given.
            Assert.Equal(1, TransferAdapter.GetCount("Log", "Summary = 'it''s' AND TransferState = 2"));
        }
    }
}
