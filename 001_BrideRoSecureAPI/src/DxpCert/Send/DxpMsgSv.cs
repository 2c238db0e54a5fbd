using System.Xml.Serialization;

namespace BrideRo.SecureAPI.DxpCert.Send
{
    /// <summary>
    /// 上送报文数据标准体节点
    /// </summary>
    public class DxpMsgSv
    {
        /// <summary>
        /// Dxp报文传递相关
        /// </summary>
        public SvNo SvNo { get; set; }

        /// <summary>
        /// DxpMsg信息
        /// </summary>
        [XmlElement(Namespace = "http://www.chinaport.gov.cn/dxp")]
        public DxpMsgSend DxpMsg { get; set; }
    }
}
