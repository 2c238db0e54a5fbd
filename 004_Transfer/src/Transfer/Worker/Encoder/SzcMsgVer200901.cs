/*
 * Reads and writes the fixed-width text header tagged "SZC.MSG.VER.2009.01". The header holds the
 * version (32), then application ID, sender and receiver (16 each), file name (64), four
 * timestamps (19 each) and message ID (64), followed by the raw body bytes. Decode parses the
 * header and rejects any other version. Encode writes the same fields with the same widths in the
 * same order, so GetMessageFromBytes, GetBytesFromMessage and GetMessageHead must change together.
 */
namespace Transfer.Worker.Encoder {
    using System;
    using System.Text;

    using CommonUtility;


    using Transfer.Worker.Handler;

    using DataObjects;
    using DAL;

    using IBM.WMQ;

    public class SzcMsgVer200901 : IEncoder {
        public String Version {
            get {
                return "SZC.MSG.VER.2009.01";
            }
        }

        /// <summary>
        /// A date that Helper.IsNoData treats as empty is written with
        /// Define.DefaultDateTime.ToString(), which follows the current culture. Every other date
        /// uses the 19-character yyyy-MM-dd HH:mm:ss form, which exactly fills its header field.
        /// </summary>
        public static string DateToString(DateTime dateTime) {
            if (Helper.IsNoData(dateTime)) {
                return Define.DefaultDateTime.ToString();
            } else {
                return dateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// Blank text maps to Define.DefaultDateTime. Text that DateTime.Parse rejects goes to
        /// Helper.Throw together with the bad value, and MaxValue comes back only if Helper.Throw
        /// returns instead of throwing.
        /// </summary>
        private static DateTime StringToDate(string dateString) {
            try {
                if (Helper.IsObjectStringEmpty(dateString)) {
                    return Define.DefaultDateTime;
                }
                return DateTime.Parse(dateString.Trim());
            } catch (Exception ex) {
                Helper.Throw(ex, string.Format(
                    "错误日期格式:{0}", dateString));
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Replaces whatever message the caller passed with a freshly parsed one. The transfer map
        /// and send config refs are left untouched, so the caller must find the route from the
        /// header fields itself.
        /// </summary>
        public Message Decode(
                byte[] messageValues, Encoding encoding, ref Message message, ref ReceiveConfig receiveConfig, ref TransferMap transferMap, ref SendConfig sendConfig) {
            
            message = GetMessageFromBytes(messageValues, encoding);

            // The version field is trimmed first because it is read at its full fixed width.
            if (message.Version.Trim() != Version) {
                string error = string.Format(Define.ERROR_VERSION, message.Version, Version);
                Helper.Throw(new Exception(error), error);
            }

            return message;
        }

        public byte[] Encode(Message message, Encoding encoding, ref ReceiveConfig receiveConfig, ref TransferMap transferMap, ref SendConfig sendConfig){
            return GetBytesFromMessage(message, encoding);
        }


        /// <summary>
        /// The version comes first and GetMessageHead supplies the nine remaining fields, giving
        /// the same order GetMessageFromBytes reads.
        /// </summary>
        public byte[] GetBytesFromMessage(Message message, Encoding encoding) {
            string result = Helper.GetString(message.Version, encoding, 32) + GetMessageHead(message, encoding);
            return Helper.JoinBytes(encoding.GetBytes(result), message.Body);
        }

        /// <summary>
        /// i is the running offset, and each GetString call moves it past its field. Reordering any
        /// line shifts every later field.
        /// </summary>
        public Message GetMessageFromBytes(byte[] messageValue, Encoding encoding) {
            Message message = new Message();
            /***************按照顺序进行**************************/
            int i = 0;
            message.Version = Helper.GetString(messageValue, encoding, ref i, 32);
            message.ApplicationID = Helper.GetString(messageValue, encoding, ref i, 16);
            message.Sender = Helper.GetString(messageValue, encoding, ref i, 16);
            message.Receiver = Helper.GetString(messageValue, encoding, ref i, 16);
            message.FileName = Helper.GetString(messageValue, encoding, ref i, 64);
            message.SendTime = StringToDate(Helper.GetString(messageValue, encoding, ref i, 19));
            message.ZoneTime = StringToDate(Helper.GetString(messageValue, encoding, ref i, 19));
            message.ShareTime = StringToDate(Helper.GetString(messageValue, encoding, ref i, 19));
            message.ReceiveTime = StringToDate(Helper.GetString(messageValue, encoding, ref i, 19));
            message.MessageID = Helper.GetString(messageValue, encoding, ref i, 64);
            // Everything after the 284-byte header is taken as the body.
            message.Body = Helper.GetBytes(messageValue, encoding, ref i);
            return message;
        }

        /// <summary>
        /// Leaves out the version, which GetBytesFromMessage prepends. MainHandler logs this head
        /// next to the version, which it stores separately.
        /// </summary>
        public string GetMessageHead(Message message, Encoding encoding) {
            StringBuilder result = new StringBuilder();
            result.Append(Helper.GetString(message.ApplicationID, encoding, 16));
            result.Append(Helper.GetString(message.Sender, encoding, 16));
            result.Append(Helper.GetString(message.Receiver, encoding, 16));
            result.Append(Helper.GetString(message.FileName, encoding, 64));
            result.Append(Helper.GetString(DateToString(message.SendTime), encoding, 19));
            result.Append(Helper.GetString(DateToString(message.ZoneTime), encoding, 19));
            result.Append(Helper.GetString(DateToString(message.ShareTime), encoding, 19));
            result.Append(Helper.GetString(DateToString(message.ReceiveTime), encoding, 19));
            result.Append(Helper.GetString(message.MessageID, encoding, 64));
            return result.ToString();

        }
    }
}
