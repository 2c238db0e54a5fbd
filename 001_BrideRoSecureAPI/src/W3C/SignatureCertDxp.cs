/*
 * Builds a DXP envelope from its string properties and serializes it to XML, returning an empty
 * string if anything throws. The single ReceiverId becomes the one ReceiverIds entry, and ver
 * stays at 1.0.
 */
using System;
using DotNet.Base;
using BrideRo.SecureAPI.DxpCert;

namespace BrideRo.SecureAPI.W3C
{
    /// <summary>
    /// 表头签名
    /// </summary>
    public class SignatureCertDxp
    {
        public string Sendid { get; set; }

        public string ReceiverId { get; set; }

        public string MsgType { get; set; }

        public string Data { get; set; }

        public string CopMsgId { get; set; }

        public string SerializeDxp()
        {
            try
            {
                var msg = new DxpMsg();
                var inInfo = new TransInfo
                                 { CopMsgId = CopMsgId, SenderId = Sendid };
                inInfo.ReceiverIds.Add(ReceiverId);
                // The "s" format writes local time as yyyy-MM-ddTHH:mm:ss, with no zone or
                // fraction.
                inInfo.CreatTime = string.Format("{0:s}", DateTime.Now);
                inInfo.MsgType = MsgType;
                msg.TransInfo = inInfo;
                msg.Data = Data;
                return SerializeUtils.SerializerToXmlDxp(msg);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
