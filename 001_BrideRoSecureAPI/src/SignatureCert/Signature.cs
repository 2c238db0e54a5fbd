/*
 * Root of a serialized ds:Signature in the XML-DSig namespace. The constructor creates SignedInfo
 * and KeyInfo so nested values can be set, while SignatureValue starts null.
 */
using System.Xml.Serialization;

namespace BrideRo.SecureAPI.SignatureCert
{
    /// <summary>
    /// 签名节点
    /// </summary>
    [XmlRoot(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class Signature
    {
        public Signature()
        {
            SignedInfo = new SignedInfo();
            KeyInfo = new KeyInfo(); 
        }

        public SignedInfo SignedInfo { get; set; }

        public string SignatureValue { get; set; }

        public KeyInfo KeyInfo { get; set; }
    }
}
