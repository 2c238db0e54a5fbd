/*
 * End-to-end tests of MainRunner turns. Each test points MQ_ROOT at a fresh temp folder holding
 * queue folders QM1/IN and QM1/OUT, resets the database, and inserts one send config and one
 * transfer map. It then writes encoded messages as files into IN, runs DoRun, and decodes whatever
 * reached OUT. The tests check routing by ApplicationID, the Log and MessageLog rows written for
 * good and bad messages, and building a header from the receiver's map when the input has none.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using CommonUtility;
using Transfer.DataObjects;
using Transfer.Worker;
using Transfer.Worker.Encoder;
using Xunit;

namespace Transfer.Tests
{
    /// <summary>
    /// MainHandler.Transfer as the runner calls it, from one MQ stand-in queue to another.
    /// </summary>
    public class MainHandlerTests : IDisposable
    {
        /// <summary>
        /// Assembly-qualified type names stored in the config rows, from which the worker picks its
        /// handler and encoder.
        /// </summary>
        private const string Mq = "Transfer.Worker.Handler.MqHandler, Transfer";
        private const string Szc = "Transfer.Worker.Encoder.SzcMsgVer200901, Transfer";
        private readonly string root = Path.Combine(Path.GetTempPath(), "mq-" + Guid.NewGuid().ToString("N"));

        public MainHandlerTests()
        {
            // Uri "QM1@IN" resolves to folder QM1 under MQ_ROOT with subfolder IN, so both queue
            // folders must exist before a run.
            Directory.CreateDirectory(Path.Combine(root, "QM1", "IN"));
            Directory.CreateDirectory(Path.Combine(root, "QM1", "OUT"));
            Environment.SetEnvironmentVariable("MQ_ROOT", root);
            TestDb.Reset();
            // The map links RECV1 to SEND1 only for sender ENT001, receiver CUSTOMS and
            // ApplicationID CEB311, so any other ApplicationID has no route.
            TestDb.Execute(
                "INSERT INTO SendConfig (ResourceID, Uri, HandlerType, VersionType, MessageEncoding, Valid) VALUES ('SEND1', 'QM1@OUT', '" + Mq + "', '" + Szc + "', 'GB2312', 1);" +
                "INSERT INTO TransferMap (ResourceID, ReceiveConfigID, SendConfigID, Sender, Receiver, ApplicationID, Valid) VALUES ('MAP1', 'RECV1', 'SEND1', 'ENT001', 'CUSTOMS', 'CEB311', 1);");
        }

        public void Dispose()
        {
            // Only the queue folders are removed here; the database is rebuilt by the next test's
            // constructor.
            Directory.Delete(root, true);
        }

        private static ReceiveConfig Receiver(string versionType, int nodeType)
        {
            return new ReceiveConfig
            {
                ResourceID = "RECV1", Uri = "QM1@IN", HandlerType = Mq, VersionType = versionType,
                MessageEncoding = "GB2312", NodeType = nodeType, Level = 1
            };
        }

        private void Put(string name, byte[] value)
        {
            File.WriteAllBytes(Path.Combine(root, "QM1", "IN", name), value);
        }

        /// <summary>
        /// Builds the input bytes with the same 200901 encoder the receiver decodes with, passing
        /// the three config references as null. The message ID and file name are taken from the
        /// body text.
        /// </summary>
        private static byte[] Szc200901(string version, string applicationID, string body)
        {
            ReceiveConfig receiveConfig = null;
            TransferMap transferMap = null;
            SendConfig sendConfig = null;
            Message message = new Message
            {
                Version = version, ApplicationID = applicationID, Sender = "ENT001", Receiver = "CUSTOMS",
                FileName = body + ".xml", MessageID = body, SendTime = new DateTime(2026, 1, 2), Body = Encoding.ASCII.GetBytes(body)
            };
            return new SzcMsgVer200901().Encode(message, Encoding.GetEncoding("GB2312"), ref receiveConfig, ref transferMap, ref sendConfig);
        }

        private Message[] Sent()
        {
            // Files are ordered by write time and then by name, so messages sent in one run keep
            // their sending order even when times tie.
            return Directory.GetFiles(Path.Combine(root, "QM1", "OUT")).OrderBy(f => File.GetLastWriteTimeUtc(f)).ThenBy(f => f)
                .Select(f => new SzcMsgVer200901().GetMessageFromBytes(File.ReadAllBytes(f), Encoding.GetEncoding("GB2312"))).ToArray();
        }

        [Fact]
        public void MessagesAreRoutedByTheirMapAndBadOnesAreLoggedAsErrors()
        {
            // Four inputs: two routable ones, one with an old version string and one with an
            // ApplicationID no map knows. The two good ones should arrive as first and second.
            Put("1", Szc200901("SZC.MSG.VER.2009.01", "CEB311", "first"));
            Put("2", Szc200901("SZC.MSG.VER.1999.01", "CEB311", "oldversion"));
            Put("3", Szc200901("SZC.MSG.VER.2009.01", "CEB999", "nomap"));
            Put("4", Szc200901("SZC.MSG.VER.2009.01", "CEB311", "second"));
            var runner = new MainRunner { ReceiveConfig = Receiver(Szc, 1) };

            Assert.True(runner.DoRun());

            Message[] sent = Sent();
            Assert.Equal(new[] { "first", "second" }, sent.Select(m => Encoding.ASCII.GetString(m.Body)));
            // A zone node stamps the zone time with the receive time.
            Assert.All(sent, m => Assert.Equal(m.ReceiveTime, m.ZoneTime));
            Assert.All(sent, m => Assert.True(m.ReceiveTime > DateTime.Now.AddMinutes(-1)));
            DataTable log = DbHelper.ExecuteDataTable("SELECT TransferState, Summary FROM Log ORDER BY LogTime");
            // Two messages succeed and two fail, giving two state-1 rows and two state -1 rows
            // whose summaries name the cause. The three state-0 rows are checked only by count.
            Assert.Equal(3, log.Select("TransferState = 0").Length);
            Assert.Equal(2, log.Select("TransferState = 1").Length);
            string[] errors = log.Select("TransferState = -1").Select(r => (string)r["Summary"]).ToArray();
            Assert.Equal(2, errors.Length);
            Assert.Contains(errors, e => e.Contains("ERROR VERSION"));
            Assert.Contains(errors, e => e.Contains("NO_TRANSFER_MAP_FORMAT") && e.Contains("CEB999"));
            // MessageLog records each message: Sent and successful for the two routed ones,
            // unsuccessful for the two rejected ones.
            Assert.Equal(2, DbHelper.ExecuteDataTable("SELECT * FROM MessageLog WHERE LogState = 'Sent' AND IsSuccess = 1").Rows.Count);
            Assert.Equal(2, DbHelper.ExecuteDataTable("SELECT * FROM MessageLog WHERE IsSuccess = 0").Rows.Count);

            // Nothing left to receive: the runner is told to sleep.
            Assert.False(runner.DoRun());
        }

        [Fact]
        public void HeadEmptyTakesTheHeaderFromTheReceiversMap()
        {
            // Raw XML without any header; with the HeadEmpty encoder the header fields must come
            // from RECV1's map.
            Put("1", Encoding.ASCII.GetBytes("<Payment>9</Payment>"));

            Assert.True(new MainRunner { ReceiveConfig = Receiver("Transfer.Worker.Encoder.HeadEmpty, Transfer", 0) }.DoRun());

            Message sent = Sent().Single();
            // Header fields are compared trimmed, since they come back padded.
            Assert.Equal(new[] { "SZC.MSG.VER.2009.01", "CEB311", "ENT001", "CUSTOMS" },
                new[] { sent.Version, sent.ApplicationID, sent.Sender, sent.Receiver }.Select(s => s.Trim()));
            Assert.Equal("<Payment>9</Payment>", Encoding.ASCII.GetString(sent.Body));
        }
    }
}
