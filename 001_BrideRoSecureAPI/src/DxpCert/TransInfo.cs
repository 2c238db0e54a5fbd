using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrideRo.SecureAPI.DxpCert
{
    /// <summary>
    /// ReceiverIds starts as an empty list, so Add works without a null check and each entry is
    /// written as a ReceiverId.
    /// </summary>
    public class TransInfo
    {
        public TransInfo()
        {
            ReceiverIds=new List<string>();
        }

        /// <summary>
        /// 企业自己发送信息的唯一标识
        /// </summary>
        public string CopMsgId { get; set; }

        /// <summary>
        /// 电子口岸DXP编码
        /// </summary>
        public string SenderId { get; set; }

        /// <summary>
        /// 接收方编码
        /// </summary>
        [XmlArray("ReceiverIds"), XmlArrayItem("ReceiverId")]
        public List<string> ReceiverIds { get; set; }

        /// <summary>
        /// 信息发送时间
        /// </summary>
        public string CreatTime { get; set; }

        /// <summary>
        /// DXP报文类型 CEB101
        /// </summary>
        public string MsgType { get; set; }
    }
}
