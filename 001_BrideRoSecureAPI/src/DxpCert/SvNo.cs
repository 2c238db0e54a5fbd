using System.Xml.Serialization;

namespace BrideRo.SecureAPI.DxpCert
{
    /// <summary>
    /// Dxp报文传递相关
    /// </summary>
    public class SvNo
    {
        /// <summary>
        /// Dxp报文传递相关
        /// </summary>
        public SvNo() 
        {
            Version = "1.0";
        }

        [XmlAttribute("ver")]
        public string Version { get; set; }

        /// <summary>
        /// m报文编号
        /// </summary>
        public string MsgId { get; set; }

        /// <summary>
        /// 报文子编号（用于关联相关电子信息）
        /// </summary>
        public string SubMsgId { get; set; }

        /// <summary>
        /// 上送报文时间
        /// </summary>
        public string SendTime { get; set; }

        /// <summary>
        /// 报文最终接收方编号（暂时无用，海关填入DXP编号）
        /// </summary>
        public string EndNode { get; set; }
        
        /// <summary>
        /// 报文单位的起始编号（企业通过DXP发送海关报文时，此字段相当于企业编码，在海关系统端可根据此编码判断报文是否为企业手机）
        /// </summary>
        public string StaNode { get; set; }
    }
}
