using System.Xml.Serialization;

namespace BrideRo.SecureAPI.DxpCert
{
    /// <summary>
    /// 上送报文数据标准体节点
    /// </summary>
    public class DxpMsgSv
    {
        /// <summary>
        /// 上送报文数据标准体节点
        /// </summary>
        public DxpMsgSv()
        {
            Version = "1.0";
        }

        [XmlAttribute("ver")]
        public string Version { get; set; }

        /// <summary>
        /// Dxp报文传递相关
        /// </summary>
        public SvNo SvNo { get; set; }
    }
}
