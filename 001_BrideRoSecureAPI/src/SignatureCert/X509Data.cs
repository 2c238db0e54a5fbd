/*
 * Holds certificate text written inside KeyInfo's X509Data element.
 */
namespace BrideRo.SecureAPI.SignatureCert
{
    public class X509Data
    {
        public string X509Certificate { get; set; }
    }
}
