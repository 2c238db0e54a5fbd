/*
 * DigestMethod element whose Algorithm defaults to SM3; the Sha1 constant is the W3C SHA-1
 * identifier that callers pass instead.
 */
using System.Xml.Serialization;

namespace BrideRo.SecureAPI.SignatureCert
{
    public class DigestMethod
    {
        public const string Sha1 = "http://www.w3.org/2000/09/xmldsig#sha1";

        public DigestMethod()
        {
            Algorithm = "http://www.chinaport.gov.cn/2022/04/xmldsig#sm3";
        }

        [XmlAttribute]
        public string Algorithm { get; set; }
    }
}
