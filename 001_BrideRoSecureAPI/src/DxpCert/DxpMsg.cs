/*
 * XML-serialized DXP envelope in the dxp namespace: ver defaults to 1.0, the constructor creates
 * an empty TransInfo, and Data carries the payload as element text.
 */
using System.Xml.Serialization;

namespace BrideRo.SecureAPI.DxpCert
{
    /// <summary>
    /// DxpMessage信息
    /// </summary>
    [XmlRoot(Namespace = "http://www.chinaport.gov.cn/dxp")]
    public class DxpMsg
    {
        /// <summary>
        /// DxpMsg构造
        /// </summary>
        public DxpMsg()
        {
            TransInfo = new TransInfo();
            Version = "1.0";
        }

        [XmlAttribute("ver")]
        public string Version { get; set; }

        public TransInfo TransInfo { get; set; }

        public string Data { get; set; }
    }
}
