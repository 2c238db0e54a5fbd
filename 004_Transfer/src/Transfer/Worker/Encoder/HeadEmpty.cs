/*
 * Turns a raw body that has no header of its own into a Message. Decode fills the header from the
 * transfer map of the receive config and stamps the version and send time. Encode returns the body
 * unchanged, and GetMessageHead serializes the whole message as SOAP text. Decode also hands the
 * map it looked up back through its ref parameter, so the caller can route without a second
 * lookup.
 */
namespace Transfer.Worker.Encoder {
    using System;
    using System.Text;

    using ChinaCustoms.Framework.DeluxeWorks.Library.Core;

    using CommonUtility;

    using Transfer.DAL;
    using Transfer.DataObjects;

    class HeadEmpty : IEncoder {

        public Message Decode(
           byte[] body, Encoding encoding, ref Message message, ref ReceiveConfig receiveConfig,
           ref TransferMap transferMap, ref SendConfig sendConfig) {
            if (message == null) {
                message = new Message();
            }

            // MainHandler.Transfer uses this map directly. It looks one up by sender, receiver and
            // application only when the map is null or its ResourceID is empty.
            transferMap = TransferAdapter.GetTransferMap(receiveConfig);

            // File name and message ID fall back on each other. When both are empty, one generated
            // ID fills both.
            if (Helper.IsStringEmpty(message.FileName) && Helper.IsStringEmpty(message.MessageID)) {
                message.FileName = message.MessageID = GetResourceIDByNow();
            }
            if (Helper.IsStringEmpty(message.FileName)) {
                message.FileName = message.MessageID;
            }
            if (Helper.IsStringEmpty(message.MessageID)) {
                message.MessageID = message.FileName;
            }
            
            message.Version = Version;
            message.ApplicationID = transferMap.ApplicationID;
            message.Sender = transferMap.Sender;
            message.Receiver = transferMap.Receiver;
            message.SendTime = DateTime.Now;
            // These times start at the default date. After decoding, MainHandler.Transfer sets
            // ReceiveTime, and ZoneTime or ShareTime by node type.
            message.ZoneTime = DbHelper.DefaultDate;
            message.ShareTime = DbHelper.DefaultDate;
            message.ReceiveTime = DbHelper.DefaultDate;
            message.Body = body;

            return message;
        }

        public byte[] Encode(Message message, Encoding encoding, ref ReceiveConfig receiveConfig, ref TransferMap transferMap, ref SendConfig sendConfig){
            return message.Body;
        }

        public string GetMessageHead(Message message, Encoding encoding) {
            return SerializationHelper.SerializeObjectToString(message, SerializationFormatterType.Soap);
        }

        public string Version {
            get {
                return "SZC.MSG.VER.2009.01";
            }
        }

        /// <summary>
        /// Yields 14 timestamp digits followed by a 36-character hyphenated GUID, 50 characters in
        /// all, which fits the 64-wide FileName and MessageID fields.
        /// </summary>
        public static string GetResourceIDByNow() {
            return DateTime.Now.ToString("yyyyMMddHHmmss")+Guid.NewGuid().ToString();// yyyyMMddHHmmss+GUID
        }
    }
}
