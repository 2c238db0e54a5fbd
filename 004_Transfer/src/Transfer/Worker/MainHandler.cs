/*
 * Runs one receive-decode-route-encode-send cycle for a receive config and records it in two
 * tables. MessageLog rows trace each stage of each value. Log rows hold header snapshots when the
 * config's Level is above zero, and error text whatever the Level. Handlers and encoders are
 * created by type name through TypeCreator, so the HandlerType and VersionType of both configs
 * must name IHandler and IEncoder implementations.
 */
namespace Transfer.Worker {
    using System;
    using System.Collections.Generic;
    using System.Text;

    using ChinaCustoms.Framework.DeluxeWorks.Library.Core;

    using CommonUtility;

    using Transfer.DAL;
    using Transfer.DataObjects;

    public class MainHandler {
        static void Log(
            ReceiveConfig receiveConfig, IEncoder encoder, Message message, TransferState transferState) {
            // Level 0 or below writes no Log row for successful stages. Errors go through
            // LogException, which has no such check.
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
        /// Reuses the Log columns for errors. MessageVersion holds the message ID, or empty when
        /// there is no message, and MessageHead holds the raw value decoded with the receive
        /// encoding.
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
        /// With a message, the row copies its header fields and the host name. With null, one new
        /// GUID fills both ApplicationID and MessageID, Receiver is the config's ResourceID,
        /// SendTime is now, and HostName stays unset.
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
            messageLog.LogState = logState.ToString();
            messageLog.IsSuccess = isSuccess;
            messageLog.Summary = summary;
            DbHelper.Insert(messageLog);
        }

        /// <summary>
        /// Receives through the receiver's handler, decodes each value, routes it by its transfer
        /// map, encodes it for the map's sender and sends it; a value that fails is logged as an
        /// error and the others go on. Returns false when nothing was received.
        /// </summary>
        public static bool Transfer(ReceiveConfig receiveConfig) {
            IHandler receiver = (IHandler)TypeCreator.CreateInstance(receiveConfig.HandlerType);
            IEncoder decoder = (IEncoder)TypeCreator.CreateInstance(receiveConfig.VersionType);
            Message received = null;
            // received starts null, and only the handler can fill it. Each value starts from this
            // same object, so a decoder that edits the message in place, such as HeadEmpty, writes
            // into one shared object for every value.
            List<byte[]> values = receiver.Receive(receiveConfig, ref received);
            // MqHandler returns null on connection failure or an empty queue, so null and an empty
            // list both mean nothing was received.
            if (values == null || values.Count == 0) {
                return false;
            }

            Encoding receiveEncoding = Encoding.GetEncoding(receiveConfig.MessageEncoding);
            foreach (byte[] value in values) {
                Message message = received;
                // logState holds the last stage reached, so on failure the MessageLog row shows
                // where the value stopped. For example, a missing transfer map leaves it at
                // Decoded.
                LogState logState = LogState.Received;
                try {
                    // Written before decoding with no message, so a row exists even when Decode
                    // throws.
                    LogMessage(receiveConfig, null, logState, true, string.Empty);
                    TransferMap transferMap = null;
                    SendConfig sendConfig = null;
                    decoder.Decode(value, receiveEncoding, ref message, ref receiveConfig, ref transferMap, ref sendConfig);
                    LogMessage(receiveConfig, message, logState = LogState.Decoded, true, string.Empty);
                    Log(receiveConfig, decoder, message, TransferState.Receive);

                    // The receive time is stamped at this node. Zone and Share nodes also copy it
                    // into their own time field.
                    message.ReceiveTime = DateTime.Now;
                    if (receiveConfig.NodeType == (int)NodeType.Zone) {
                        message.ZoneTime = message.ReceiveTime;
                    }
                    if (receiveConfig.NodeType == (int)NodeType.Share) {
                        message.ShareTime = message.ReceiveTime;
                    }
                    // The fixed-width header fields are space-padded.
                    string messageSender = Helper.ObjectToString(message.Sender).Trim();
                    string messageReceiver = Helper.ObjectToString(message.Receiver).Trim();
                    string applicationID = Helper.ObjectToString(message.ApplicationID).Trim();
                    // HeadEmpty has already resolved a map here. SzcMsgVer200901 leaves it null,
                    // so the route comes from the header's sender, receiver and application ID.
                    if (transferMap == null || Helper.IsStringEmpty(transferMap.ResourceID)) {
                        transferMap = TransferAdapter.GetTransferMap(messageSender, messageReceiver, applicationID);
                    }
                    // An empty ResourceID means no route exists. The error names the three keys
                    // that were searched.
                    if (Helper.IsStringEmpty(transferMap.ResourceID)) {
                        throw new AppException(string.Format(
                            Define.NO_TRANSFER_MAP_FORMAT, messageSender, messageReceiver, applicationID));
                    }
                    LogMessage(receiveConfig, message, logState = LogState.Transfered, true, string.Empty);

                    // The send side can use a different encoder and encoding. For example,
                    // HeadEmpty on receive and SzcMsgVer200901 on send put a fixed header in front
                    // of a bare body.
                    sendConfig = TransferAdapter.GetSendConfig(transferMap.SendConfigID);
                    IEncoder encoder = (IEncoder)TypeCreator.CreateInstance(sendConfig.VersionType);
                    byte[] encoded = encoder.Encode(
                        message, Encoding.GetEncoding(sendConfig.MessageEncoding), ref receiveConfig, ref transferMap, ref sendConfig);
                    LogMessage(receiveConfig, message, logState = LogState.Encoded, true, string.Empty);

                    IHandler sender = (IHandler)TypeCreator.CreateInstance(sendConfig.HandlerType);
                    // Each value goes out in a list of its own, so with MqHandler every value gets
                    // its own commit.
                    sender.Send(sendConfig, new List<byte[]> { encoded }, message);
                    LogMessage(receiveConfig, message, logState = LogState.Sent, true, string.Empty);
                    Log(receiveConfig, encoder, message, TransferState.Send);
                }
                catch (Exception ex) {
                    // Errors are caught per value, so the remaining values still run. If these
                    // logging calls themselves throw, the exception leaves Transfer and the
                    // remaining values are skipped.
                    string error = Helper.GetErrorString(ex);
                    LogException(receiveConfig, message == null ? string.Empty : message.MessageID,
                        receiveEncoding.GetString(value), TransferState.Error, error);
                    LogMessage(receiveConfig, message, logState, false, error);
                }
            }
            return true;
        }
    }
}
