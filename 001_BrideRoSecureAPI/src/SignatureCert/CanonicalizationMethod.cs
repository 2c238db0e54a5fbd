/*
 * Serializes as an element whose Algorithm attribute defaults to inclusive XML C14N 1.0 without
 * comments.
 */
using System.Xml.Serialization;

namespace BrideRo.SecureAPI.SignatureCert
{
    public class CanonicalizationMethod
    {
        public CanonicalizationMethod()
        {
            Algorithm = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
        }

        [XmlAttribute]
        public string Algorithm { get; set; }
    }
}
