/*
 * KeyInfo element; the constructor creates X509Data so callers can set its certificate directly.
 */
using System.Xml.Serialization;

namespace BrideRo.SecureAPI.SignatureCert
{
    public class KeyInfo
    {
        public KeyInfo()
        {
            X509Data = new X509Data();
        }

        public string KeyName { get; set; }

        public X509Data X509Data { get; set; }
    }
}
