using System.Xml.Serialization;

namespace BrideRo.SecureAPI.SignatureCert
{
    public class DigestMethod
    {
        public DigestMethod()
        {
            // SM3 digest identifier, shared by the hand-built and serialized SignedInfo.
            Algorithm = "http://www.chinaport.gov.cn/2022/04/xmldsig#sm3";
        }

        [XmlAttribute]
        public string Algorithm { get; set; }
    }
}
