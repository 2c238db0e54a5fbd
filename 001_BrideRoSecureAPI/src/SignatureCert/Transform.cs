/*
 * Transform element defaulting to enveloped-signature, so the digest leaves out the Signature it
 * belongs to.
 */
using System.Xml.Serialization;

namespace BrideRo.SecureAPI.SignatureCert
{
    public class Transform
    {
        public Transform()
        {
            Algorithm = "http://www.w3.org/2000/09/xmldsig#enveloped-signature";
        }

        [XmlAttribute]
        public string Algorithm { get; set; }
    }
}
