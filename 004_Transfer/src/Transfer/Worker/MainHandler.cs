namespace Transfer.Worker {
    using System;
    using System.Text;

    using CommonUtility;

    using Transfer.DAL;
    using Transfer.DataObjects;

    public class MainHandler {
        /// <summary>
        /// Writes a Log row only when the receiver's Level is above zero; a Level of zero or below
        /// logs nothing here.
        /// </summary>
        static void Log(
            ReceiveConfig receiveConfig, IEncoder encoder, Message message, TransferState transferState) {
            if (receiveConfig.Level > 0) {
                Log log = new Log {
                    ResourceID = Guid.NewGuid().ToString(),
                    ReceiveConfigID = receiveConfig.ResourceID,
                    LogTime = DateTime.Now,
                    MessageVersion = message.Version,
                    MessageHead = encoder.GetMessageHead(message, Encoding.GetEncoding(receiveConfig.MessageEncoding)),
                    TransferState = (int)transferState
                };
                TransferAdapter.Log(log);
            }

        }
        /// <summary>
        /// Unlike Log, this always writes, whatever the Level; it stores the resource ID in
        /// MessageVersion and the raw message values in MessageHead.
        /// </summary>
        static void LogException(
           ReceiveConfig receiveConfig, string resourceID, string messageValues, TransferState transferState, string errorString) {
            Log log = new Log {
                ResourceID = Guid.NewGuid().ToString(),
                ReceiveConfigID = receiveConfig.ResourceID,
                LogTime = DateTime.Now,
                TransferState = (int)transferState,
                MessageVersion = resourceID,
                MessageHead = messageValues,
                Summary = errorString
            };
            TransferAdapter.Log(log);
        }
        /// <summary>
        /// A null message still gets a row: it takes the configured version and the receiver ID,
        /// and one new GUID serves as both ApplicationID and MessageID.
        /// </summary>
        static void LogMessage(ReceiveConfig receiveConfig, Message message, LogState logState, bool isSuccess, string summary) {
            MessageLog messageLog = new MessageLog { ResourceID = Guid.NewGuid().ToString() };
            if (message != null) {
                messageLog.Version = message.Version;
                messageLog.ApplicationID = message.ApplicationID;
                messageLog.Receiver = message.Receiver;
                messageLog.Sender = message.Sender;
                messageLog.FileName = message.FileName;
                messageLog.SendTime = message.SendTime;
                messageLog.ZoneTime = message.ZoneTime;
                messageLog.ShareTime = message.ShareTime;
                messageLog.ReceiveTime = message.ReceiveTime;
                messageLog.MessageID = message.MessageID;
                // HostName is set only when a message is given; the null branch leaves it unset.
                messageLog.HostName = Environment.MachineName;
            }
            else {
                string id = Guid.NewGuid().ToString();
                messageLog.Version = receiveConfig.VersionType;
                messageLog.ApplicationID = id;
                messageLog.Sender = string.Empty;
                messageLog.Receiver = receiveConfig.ResourceID;
                messageLog.SendTime = DateTime.Now;
                messageLog.MessageID = id;
                
            }
            // LogState is stored as the enum name, not its number.
            messageLog.LogState = logState.ToString();
            messageLog.IsSuccess = isSuccess;
            messageLog.Summary = summary;
            DbHelper.Insert(messageLog);
        }

        /// <summary>
        /// Always returns false, so DoRun reports no work done on every cycle.
        /// </summary>
        public static bool Transfer(ReceiveConfig receiveConfig) {
            return false;
        }
    }
}
