/*
 * Tests MqHandler's Send and Receive against queues that are folders under the MQ_ROOT environment
 * variable, one folder per queue manager with one subfolder per queue. Each test gets its own temp
 * root with QM1/IN already created. The tests cover an in-order round trip with and without a
 * prefix before '|', a get that fails partway through, malformed URIs, an unknown queue and an
 * unknown queue manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CommonUtility;
using Transfer.DataObjects;
using Transfer.Worker.Handler;
using Xunit;

namespace Transfer.Tests
{
    /// <summary>
    /// MqHandler on the MQ stand-in, whose queues are folders under MQ_ROOT.
    /// </summary>
    public class MqHandlerTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "mq-" + Guid.NewGuid().ToString("N"));
        private readonly MqHandler handler = new MqHandler();

        public MqHandlerTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "QM1", "IN"));
            Environment.SetEnvironmentVariable("MQ_ROOT", root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        [Theory]
        [InlineData("QM1@IN")]
        [InlineData("mqhost/1414/CHANNEL1/1381|QM1@IN")]
        public void SendThenReceiveMovesEveryMessageInOrder(string uri)
        {
            Message message = new Message();
            handler.Send(new SendConfig { Uri = uri },
                new List<byte[]> { Encoding.UTF8.GetBytes("one"), Encoding.UTF8.GetBytes("two") }, message);

            // One Receive call takes every message on the queue and returns them in the order they
            // were sent.
            List<byte[]> received = handler.Receive(new ReceiveConfig { Uri = uri }, ref message);

            Assert.Equal(new[] { "one", "two" }, received.Select(b => Encoding.UTF8.GetString(b)));
            // The gets were committed: the queue is empty, and an empty queue gives null.
            Assert.Null(handler.Receive(new ReceiveConfig { Uri = uri }, ref message));
        }

        [Fact]
        public void MessagesReadBeforeTheQueueRunsDryAreDeliveredOnce()
        {
            Message message = new Message();
            handler.Send(new SendConfig { Uri = "QM1@IN" },
                new List<byte[]> { Encoding.UTF8.GetBytes("one"), Encoding.UTF8.GetBytes("two") }, message);
            // A file of the same name set aside makes the get of "two" fail as if another reader
            // had taken it after the depth was read: the get finds no message (2033).
            string queue = Path.Combine(root, "QM1", "IN");
            // Ordinal order of the file names puts the second message last.
            string two = Directory.GetFiles(queue).OrderBy(f => f, StringComparer.Ordinal).Last();
            // The empty file of the same name in the .uow subfolder is what makes the second get
            // fail.
            File.WriteAllText(Path.Combine(queue, ".uow", Path.GetFileName(two)), "");

            List<byte[]> received = handler.Receive(new ReceiveConfig { Uri = "QM1@IN" }, ref message);

            // Receive keeps the message it already read and returns without throwing when the
            // second get fails.
            Assert.Equal("one", Encoding.UTF8.GetString(Assert.Single(received)));
            // Only the blocked message's file stays in the queue, because the first one was
            // removed when its get committed.
            Assert.Equal(new[] { two }, Directory.GetFiles(queue));
        }

        [Theory]
        [InlineData("QM1")]
        [InlineData("QM1@NOQUEUE")]
        public void BadUriOrUnknownQueueEndsAsAppException(string uri)
        {
            Message message = new Message();
            Assert.Throws<AppException>(() => handler.Receive(new ReceiveConfig { Uri = uri }, ref message));
            Assert.Throws<AppException>(() => handler.Send(new SendConfig { Uri = uri }, new List<byte[]> { new byte[1] }, message));
        }

        [Fact]
        public void UnknownQueueManagerGivesNullOnReceiveAndThrowsOnSend()
        {
            Message message = new Message();
            // An unknown queue manager is treated like an empty queue on receive, yet send still
            // rejects it.
            Assert.Null(handler.Receive(new ReceiveConfig { Uri = "QM9@IN" }, ref message));
            Assert.Throws<AppException>(() => handler.Send(new SendConfig { Uri = "QM9@IN" }, new List<byte[]> { new byte[1] }, message));
        }
    }
}
