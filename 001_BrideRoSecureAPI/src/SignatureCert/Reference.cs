/*
 * Reference element whose empty URI means the whole document. The constructor adds one
 * enveloped-signature transform and an SM3 DigestMethod, leaving DigestValue for the caller.
 */
using System.Xml.Serialization;

namespace BrideRo.SecureAPI.SignatureCert
{
    public class Reference
    {
        public Reference()
        {
            URI = "";
            //实例化transform
            Transforms = new Transform[] { new Transform() };
            DigestMethod = new DigestMethod();
        }

        [XmlAttribute]
        public string URI { get; set; }

        [XmlArrayItem("Transform")]
        public Transform[] Transforms { get; set; }

        public DigestMethod DigestMethod { get; set; }

        public string DigestValue { get; set; }
    }
}
