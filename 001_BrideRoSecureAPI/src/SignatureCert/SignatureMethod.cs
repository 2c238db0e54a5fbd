/*
 * SignatureMethod element whose Algorithm defaults to SM2-SM3; RsaSha1 holds the W3C identifier
 * that the RSA path passes instead.
 */
using System.Xml.Serialization;

namespace BrideRo.SecureAPI.SignatureCert
{
    [XmlRoot(IsNullable = false)]
    public class SignatureMethod
    {
        public const string RsaSha1 = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";

        public SignatureMethod()
        {
            Algorithm = "http://www.chinaport.gov.cn/2022/04/xmldsig#sm2-sm3";
        }

        [XmlAttribute]
        public string Algorithm { get; set; }
    }
}
