// Stand-in for the IBM MQ .NET client (IBM.WMQ) and for the queue manager it talks to; neither is
// served. Only the classes and members that Transfer's MqHandler uses are here. Queues are folders
// under the root that the setting (environment variable) MQ_ROOT names, by default "mq" beside the
// application: a queue manager is a folder, a queue is a folder inside it, and each message is one
// file in the queue's folder, taken oldest first (by write time, then by name). Files whose names
// start with '.' are not messages. Under syncpoint, got messages leave the queue and put ones appear
// only at Commit, or at Disconnect, which commits what is pending; Backout undoes both. The remote
// form's host, port, channel and CCSID are taken and never dialled: every queue manager is a local
// folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace IBM.WMQ
{
    /// <summary>
    /// MQ constants, with IBM's values.
    /// </summary>
    public class MQC
    {
        public const int MQOO_INPUT_AS_Q_DEF = 1;
        public const int MQOO_OUTPUT = 16;
        public const int MQOO_INQUIRE = 32;
        public const int MQOO_FAIL_IF_QUIESCING = 8192;
        public const int MQGMO_WAIT = 1;
        public const int MQGMO_SYNCPOINT = 2;
        public const int MQPMO_SYNCPOINT = 2;
    }

    /// <summary>
    /// An MQ call that failed, with MQ's reason code.
    /// </summary>
    public class MQException : Exception
    {
        internal const int MQRC_NO_MSG_AVAILABLE = 2033;
        internal const int MQRC_NOT_OPEN_FOR_INPUT = 2037;
        internal const int MQRC_NOT_OPEN_FOR_INQUIRE = 2038;
        internal const int MQRC_NOT_OPEN_FOR_OUTPUT = 2039;
        internal const int MQRC_Q_MGR_NAME_ERROR = 2059;
        internal const int MQRC_UNKNOWN_OBJECT_NAME = 2085;

        internal MQException(int reasonCode)
            : base("MQ reason code " + reasonCode)
        {
            ReasonCode = reasonCode;
        }

        public int ReasonCode { get; private set; }
    }

    public class MQGetMessageOptions
    {
        public int Options { get; set; }

        /// <summary>
        /// Milliseconds that a get with MQGMO_WAIT waits for a message.
        /// </summary>
        public int WaitInterval { get; set; }
    }

    public class MQPutMessageOptions
    {
        public int Options { get; set; }
    }

    /// <summary>
    /// A message: its data, written and read in order. Only the data is kept in the queue's file.
    /// </summary>
    public class MQMessage
    {
        private MemoryStream data = new MemoryStream();

        public string Format { get; set; }

        public int MessageLength
        {
            get { return (int)data.Length; }
        }

        public void Write(byte[] value)
        {
            data.Write(value, 0, value.Length);
        }

        public byte[] ReadBytes(int count)
        {
            byte[] result = new byte[count];
            int read = data.Read(result, 0, count);
            if (read < count)
            {
                throw new EndOfStreamException();
            }
            return result;
        }

        internal byte[] GetData()
        {
            return data.ToArray();
        }

        internal void SetData(byte[] value)
        {
            data = new MemoryStream();
            data.Write(value, 0, value.Length);
            data.Position = 0;
        }
    }

    /// <summary>
    /// A connection to a queue manager, holding one unit of work for syncpoint gets and puts.
    /// </summary>
    public class MQQueueManager
    {
        private static readonly object NameLock = new object();
        private static long lastTicks;

        private readonly string folder;
        // Messages got under syncpoint: the file moved aside, and the queue folder it goes back to.
        private readonly List<KeyValuePair<string, string>> gotMessages = new List<KeyValuePair<string, string>>();
        // Messages put under syncpoint: the queue folder and the data.
        private readonly List<KeyValuePair<string, byte[]>> putMessages = new List<KeyValuePair<string, byte[]>>();

        public MQQueueManager(string queueManagerName)
        {
            string root = Environment.GetEnvironmentVariable("MQ_ROOT");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mq");
            }
            folder = Path.Combine(root, queueManagerName ?? string.Empty);
            if (string.IsNullOrEmpty(queueManagerName) || !Directory.Exists(folder))
            {
                throw new MQException(MQException.MQRC_Q_MGR_NAME_ERROR);
            }
        }

        /// <summary>
        /// The client connection's properties (hostname, port, channel, CCSID) are taken, not used.
        /// </summary>
        public MQQueueManager(string queueManagerName, Hashtable properties)
            : this(queueManagerName)
        {
        }

        public MQQueue AccessQueue(string queueName, int openOptions)
        {
            string queueFolder = Path.Combine(folder, queueName ?? string.Empty);
            if (string.IsNullOrEmpty(queueName) || !Directory.Exists(queueFolder))
            {
                throw new MQException(MQException.MQRC_UNKNOWN_OBJECT_NAME);
            }
            return new MQQueue(this, queueFolder, openOptions);
        }

        public void Commit()
        {
            foreach (KeyValuePair<string, string> got in gotMessages)
            {
                File.Delete(got.Key);
            }
            foreach (KeyValuePair<string, byte[]> put in putMessages)
            {
                WriteMessage(put.Key, put.Value);
            }
            gotMessages.Clear();
            putMessages.Clear();
        }

        public void Backout()
        {
            foreach (KeyValuePair<string, string> got in gotMessages)
            {
                File.Move(got.Key, Path.Combine(got.Value, Path.GetFileName(got.Key)));
            }
            gotMessages.Clear();
            putMessages.Clear();
        }

        public void Disconnect()
        {
            Commit();
        }

        internal void Got(string movedFile, string queueFolder)
        {
            gotMessages.Add(new KeyValuePair<string, string>(movedFile, queueFolder));
        }

        internal void Put(string queueFolder, byte[] data)
        {
            putMessages.Add(new KeyValuePair<string, byte[]>(queueFolder, data));
        }

        /// <summary>
        /// Writes the message aside, then moves it into the queue so no reader sees half a file.
        /// Names grow with time, so messages put in one instant keep their order.
        /// </summary>
        internal static void WriteMessage(string queueFolder, byte[] data)
        {
            long ticks;
            lock (NameLock)
            {
                ticks = Math.Max(DateTime.UtcNow.Ticks, lastTicks + 1);
                lastTicks = ticks;
            }
            string name = ticks.ToString("D19") + "-" + Guid.NewGuid().ToString("N") + ".msg";
            string temp = Path.Combine(MQQueue.AsideFolder(queueFolder), name);
            File.WriteAllBytes(temp, data);
            File.Move(temp, Path.Combine(queueFolder, name));
        }
    }

    /// <summary>
    /// An open queue.
    /// </summary>
    public class MQQueue
    {
        private readonly MQQueueManager queueManager;
        private readonly string folder;
        private readonly int openOptions;

        internal MQQueue(MQQueueManager queueManager, string folder, int openOptions)
        {
            this.queueManager = queueManager;
            this.folder = folder;
            this.openOptions = openOptions;
        }

        /// <summary>
        /// The number of committed messages on the queue.
        /// </summary>
        public int CurrentDepth
        {
            get
            {
                Require(MQC.MQOO_INQUIRE, MQException.MQRC_NOT_OPEN_FOR_INQUIRE);
                return Messages().Count();
            }
        }

        public void Get(MQMessage message, MQGetMessageOptions options)
        {
            Require(MQC.MQOO_INPUT_AS_Q_DEF, MQException.MQRC_NOT_OPEN_FOR_INPUT);
            DateTime until = DateTime.UtcNow.AddMilliseconds(
                (options.Options & MQC.MQGMO_WAIT) != 0 ? options.WaitInterval : 0);
            while (true)
            {
                foreach (FileInfo file in Messages())
                {
                    // Moving the file aside takes it; another reader may have taken it first.
                    string moved = Path.Combine(AsideFolder(folder), file.Name);
                    try
                    {
                        File.Move(file.FullName, moved);
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                    message.SetData(File.ReadAllBytes(moved));
                    if ((options.Options & MQC.MQGMO_SYNCPOINT) != 0)
                    {
                        queueManager.Got(moved, folder);
                    }
                    else
                    {
                        File.Delete(moved);
                    }
                    return;
                }
                if (DateTime.UtcNow >= until)
                {
                    throw new MQException(MQException.MQRC_NO_MSG_AVAILABLE);
                }
                Thread.Sleep(50);
            }
        }

        public void Put(MQMessage message, MQPutMessageOptions options)
        {
            Require(MQC.MQOO_OUTPUT, MQException.MQRC_NOT_OPEN_FOR_OUTPUT);
            if ((options.Options & MQC.MQPMO_SYNCPOINT) != 0)
            {
                queueManager.Put(folder, message.GetData());
            }
            else
            {
                MQQueueManager.WriteMessage(folder, message.GetData());
            }
        }

        public void Close()
        {
        }

        private void Require(int option, int reasonCode)
        {
            if ((openOptions & option) == 0)
            {
                throw new MQException(reasonCode);
            }
        }

        private IEnumerable<FileInfo> Messages()
        {
            return new DirectoryInfo(folder).GetFiles()
                .Where(f => !f.Name.StartsWith("."))
                .OrderBy(f => f.LastWriteTimeUtc)
                .ThenBy(f => f.Name, StringComparer.Ordinal)
                .ToList();
        }

        /// <summary>
        /// The hidden folder in a queue that holds messages taken but not committed, and messages
        /// being written.
        /// </summary>
        internal static string AsideFolder(string queueFolder)
        {
            string aside = Path.Combine(queueFolder, ".uow");
            Directory.CreateDirectory(aside);
            return aside;
        }
    }
}
