using System.Xml.Serialization;

namespace BrideRo.SecureAPI.SignatureCert
{
    [XmlRoot(IsNullable = false)]
    public class SignatureMethod
    {
        public SignatureMethod()
        {
            // SM2 with SM3 signature identifier.
            Algorithm = "http://www.chinaport.gov.cn/2022/04/xmldsig#sm2-sm3";
        }

        [XmlAttribute]
        public string Algorithm { get; set; }
    }
}
