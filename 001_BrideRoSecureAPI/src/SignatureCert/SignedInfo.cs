using System.Xml.Serialization;

namespace BrideRo.SecureAPI.SignatureCert
{
    /// <summary>
    /// Rooted in ds so it serializes the same way standalone as when nested in Signature.
    /// </summary>
    [XmlRoot(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
    public class SignedInfo
    {
        /// <summary>
        /// Every child has a default, so only DigestValue needs setting.
        /// </summary>
        public SignedInfo()
        {
            CanonicalizationMethod = new CanonicalizationMethod();
            SignatureMethod = new SignatureMethod();
            Reference = new Reference();
        }

        /// <summary>
        /// Names the given digest and signature methods where they are not null, in place of the
        /// SM3 and SM2-SM3 defaults.
        /// </summary>
        public SignedInfo(string digestMethod, string signatureMethod) : this()
        {
            if (digestMethod != null) Reference.DigestMethod.Algorithm = digestMethod;
            if (signatureMethod != null) SignatureMethod.Algorithm = signatureMethod;
        }

        public CanonicalizationMethod CanonicalizationMethod { get; set; }

        public SignatureMethod SignatureMethod { get; set; }

        public Reference Reference { get; set; }
    }
}
