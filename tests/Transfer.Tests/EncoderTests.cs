/*
 * Checks that SzcMsgVer200901 encodes a message into a fixed-width header followed by the body,
 * decodes it back, and rejects a header of another version. It also checks that HeadEmpty decodes
 * a bare body by taking the header fields from the valid TransferMap for the given ReceiveConfig,
 * and encodes by returning the body unchanged.
 */
using System;
using System.Text;
using CommonUtility;
using Transfer.DataObjects;
using Transfer.Worker;
using Transfer.Worker.Encoder;
using Xunit;

namespace Transfer.Tests
{
    /// <summary>
    /// The fixed-width SzcMsgVer200901 encoder and HeadEmpty, which takes its header from the map.
    /// </summary>
    public class EncoderTests
    {
        private static Message NewMessage(string version)
        {
            // Every header field is distinct and every time has whole seconds, so a swapped field
            // or lost time part would show up in the round trip.
            return new Message
            {
                Version = version, ApplicationID = "APP1", Sender = "SENDER1", Receiver = "RECEIVER1",
                FileName = "file1.xml", MessageID = "ID1", Body = Encoding.UTF8.GetBytes("<body/>"),
                SendTime = new DateTime(2024, 1, 2, 3, 4, 5), ZoneTime = new DateTime(2024, 1, 3),
                ShareTime = new DateTime(2024, 1, 4), ReceiveTime = new DateTime(2024, 1, 5, 23, 59, 59)
            };
        }

        [Fact]
        public void SzcMsgVer200901RoundTripsAMessage()
        {
            IEncoder encoder = new SzcMsgVer200901();
            Message sent = NewMessage(encoder.Version), received = null;
            ReceiveConfig receiveConfig = null;
            TransferMap transferMap = null;
            SendConfig sendConfig = null;

            // This encoder accepts null configs for both Encode and Decode.
            byte[] bytes = encoder.Encode(sent, Encoding.UTF8, ref receiveConfig, ref transferMap, ref sendConfig);
            encoder.Decode(bytes, Encoding.UTF8, ref received, ref receiveConfig, ref transferMap, ref sendConfig);

            // The header is a fixed 284 bytes, so the 7-byte "<body/>" gives 291; decoded fields
            // keep their padding, which is why they are trimmed.
            Assert.Equal(284 + sent.Body.Length, bytes.Length);
            Assert.Equal(
                new object[] { sent.Version, sent.ApplicationID, sent.Sender, sent.Receiver, sent.FileName, sent.MessageID },
                new object[] { received.Version.Trim(), received.ApplicationID.Trim(), received.Sender.Trim(),
                    received.Receiver.Trim(), received.FileName.Trim(), received.MessageID.Trim() });
            Assert.Equal(new[] { sent.SendTime, sent.ZoneTime, sent.ShareTime, sent.ReceiveTime },
                new[] { received.SendTime, received.ZoneTime, received.ShareTime, received.ReceiveTime });
            Assert.Equal(sent.Body, received.Body);
        }

        [Fact]
        public void SzcMsgVer200901RefusesAnotherVersion()
        {
            IEncoder encoder = new SzcMsgVer200901();
            Message received = null;
            ReceiveConfig receiveConfig = null;
            TransferMap transferMap = null;
            SendConfig sendConfig = null;
            // The message is encoded under another version string, which Decode must refuse with
            // AppException.
            byte[] bytes = encoder.Encode(NewMessage("SZC.MSG.VER.2008.01"), Encoding.UTF8, ref receiveConfig, ref transferMap, ref sendConfig);

            Assert.Throws<AppException>(() =>
                encoder.Decode(bytes, Encoding.UTF8, ref received, ref receiveConfig, ref transferMap, ref sendConfig));
        }

        [Fact]
        public void HeadEmptyFillsTheHeaderFromTheReceiversMap()
        {
            TestDb.Reset();
            // Both maps name R1, but only M3 is valid, so Decode must skip M2 and its OTHER
            // values.
            TestDb.Execute("INSERT INTO TransferMap (ResourceID, ReceiveConfigID, SendConfigID, Sender, Receiver, ApplicationID, Valid) "
                + "VALUES ('M2', 'R1', 'S1', 'OTHER', 'OTHER', 'OTHER', 0), ('M3', 'R1', 'S1', 'SENDER1', 'RECEIVER1', 'APP1', 1)");
            // HeadEmpty is created by name through reflection from the encoder assembly.
            IEncoder encoder = (IEncoder)Activator.CreateInstance(typeof(SzcMsgVer200901).Assembly.GetType("Transfer.Worker.Encoder.HeadEmpty"));
            Message message = null;
            ReceiveConfig receiveConfig = new ReceiveConfig { ResourceID = "R1" };
            TransferMap transferMap = null;
            SendConfig sendConfig = null;
            byte[] body = Encoding.UTF8.GetBytes("<body/>");

            // message starts as null, and Decode creates it; transferMap is filled through the ref
            // argument.
            encoder.Decode(body, Encoding.UTF8, ref message, ref receiveConfig, ref transferMap, ref sendConfig);

            Assert.Equal("M3", transferMap.ResourceID);
            Assert.Equal(new[] { encoder.Version, "APP1", "SENDER1", "RECEIVER1" },
                new[] { message.Version, message.ApplicationID, message.Sender, message.Receiver });
            // With no file name and no message ID, both take one new ID of the time and a GUID.
            Assert.Equal(50, message.FileName.Length);
            Assert.Equal(message.FileName, message.MessageID);
            // With no header to read, ReceiveTime takes DbHelper.DefaultDate.
            Assert.Equal(DbHelper.DefaultDate, message.ReceiveTime);
            // Encode returns the very same body array, with no header added.
            Assert.Same(body, encoder.Encode(message, Encoding.UTF8, ref receiveConfig, ref transferMap, ref sendConfig));
        }
    }
}
