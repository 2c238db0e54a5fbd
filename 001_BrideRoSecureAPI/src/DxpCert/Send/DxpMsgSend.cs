using System.Xml.Serialization;

namespace BrideRo.SecureAPI.DxpCert.Send
{

    /// <summary>
    /// DxpMessage信息
    /// </summary>
    [XmlRoot(ElementName = "DxpMsg", Namespace = "http://www.chinaport.gov.cn/dxp")]
    public class DxpMsgSend : DxpMsg
    {

    }
}
