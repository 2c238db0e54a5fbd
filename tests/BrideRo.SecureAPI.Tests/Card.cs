/*
 * Test fixture whose static constructor runs once per test process. It makes a fresh temporary
 * folder and generates a single SM2 key pair, writing the private key as PEM to card.key,
 * sdf/1.pem and hsm/0.pem. It then builds a self-signed SM3withSM2 certificate whose subject
 * carries the fields the tests assert on, and writes it as card.cer. Finally it points the CARD_*,
 * SDF_KEY_DIR and HSM_KEY_DIR environment variables at these files. The helpers verify signatures
 * against that certificate, compute reference digests and load or query XML.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

/// <summary>
/// A card of the tests' own: an SM2 key and certificate made at start, written where the card,
/// SDF and HSM stand-ins read them (their settings point there).
/// </summary>
public static class Card
{
    public const string Pin = "246810";
    public const string Ds = "http://www.w3.org/2000/09/xmldsig#";
    public const string Xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ceb:CEB311Message xmlns:ceb=\"http://www.chinaport.gov.cn/ceb\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" guid=\"g-1\"><ceb:Order><ceb:orderNo>A1</ceb:orderNo><ceb:buyerName>李四</ceb:buyerName></ceb:Order></ceb:CEB311Message>";
    /// <summary>
    /// A new GUID per process keeps separate runs from sharing key files. Nothing here deletes the
    /// folder.
    /// </summary>
    public static readonly string Dir = Path.Combine(Path.GetTempPath(), "brideRo-card-" + Guid.NewGuid().ToString("N"));
    public static readonly X509Certificate Cert;
    public static readonly string CertBase64;
    /// <summary>
    /// Hex text that becomes the certificate serial number, so the tests expect SpcGetCertNo to
    /// return this same string.
    /// </summary>
    public static readonly string CertNo = "1A2B3C4D5E6F";

    static Card()
    {
        Directory.CreateDirectory(Path.Combine(Dir, "sdf"));
        Directory.CreateDirectory(Path.Combine(Dir, "hsm"));
        var gen = new ECKeyPairGenerator();
        gen.Init(new ECKeyGenerationParameters(GMObjectIdentifiers.sm2p256v1, new SecureRandom()));
        AsymmetricCipherKeyPair pair = gen.GenerateKeyPair();
        foreach (string file in new[] { "card.key", "sdf/1.pem", "hsm/0.pem" })
        {
            using (var writer = new StreamWriter(Path.Combine(Dir, file)))
            {
                new PemWriter(writer).WriteObject(pair.Private);
            }
        }
        var certGen = new X509V3CertificateGenerator();
        // The tests expect OU back as the enterprise id, SERIALNUMBER as the card id and
        // BusinessCategory as the enterprise mode. Issuer equals subject because the certificate
        // signs itself.
        var name = new X509Name("CN=张三,O=测试贸易有限公司,OU=3301961234,SERIALNUMBER=8930000012345,BusinessCategory=I");
        // CertNo is parsed as base 16.
        certGen.SetSerialNumber(new BigInteger(CertNo, 16));
        certGen.SetIssuerDN(name);
        certGen.SetSubjectDN(name);
        certGen.SetNotBefore(new DateTime(2025, 1, 2, 3, 4, 5, DateTimeKind.Utc));
        certGen.SetNotAfter(new DateTime(2035, 6, 7, 8, 9, 10, DateTimeKind.Utc));
        certGen.SetPublicKey(pair.Public);
        Cert = certGen.Generate(new Asn1SignatureFactory("SM3WITHSM2", pair.Private));
        CertBase64 = Convert.ToBase64String(Cert.GetEncoded());
        File.WriteAllBytes(Path.Combine(Dir, "card.cer"), Cert.GetEncoded());
        // These settings are set last, after every file they name already exists. Code under test
        // reads them, so this constructor has to run before the first card call.
        Environment.SetEnvironmentVariable("CARD_CERT", Path.Combine(Dir, "card.cer"));
        Environment.SetEnvironmentVariable("CARD_KEY", Path.Combine(Dir, "card.key"));
        Environment.SetEnvironmentVariable("CARD_PIN", Pin);
        Environment.SetEnvironmentVariable("SDF_KEY_DIR", Path.Combine(Dir, "sdf"));
        Environment.SetEnvironmentVariable("HSM_KEY_DIR", Path.Combine(Dir, "hsm"));
    }

    public static string CertFile
    {
        get { return Path.Combine(Dir, "card.cer"); }
    }

    /// <summary>
    /// SM3withSM2 check of a base64 signature with the card's certificate.
    /// </summary>
    public static bool Verifies(byte[] data, string signatureBase64)
    {
        ISigner signer = SignerUtilities.GetSigner("SM3withSM2");
        // Only the certificate's public key is used, so this checks signatures made with any copy
        // of the generated private key.
        signer.Init(false, Cert.GetPublicKey());
        signer.BlockUpdate(data, 0, data.Length);
        return signer.VerifySignature(Convert.FromBase64String(signatureBase64));
    }

    public static string Digest(string algorithm, string text)
    {
        return Convert.ToBase64String(DigestUtilities.CalculateDigest(algorithm, Encoding.UTF8.GetBytes(text)));
    }

    public static XmlDocument Load(string xml)
    {
        // With PreserveWhitespace set, whitespace-only text nodes are kept as loaded instead of
        // being dropped.
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.LoadXml(xml);
        return doc;
    }

    public static string Text(XmlNode node, string localName)
    {
        // Matches the element by local name in any namespace and takes the first match in document
        // order. If nothing matches, SelectSingleNode returns null and reading InnerText throws a
        // NullReferenceException.
        return node.SelectSingleNode("//*[local-name()='" + localName + "']").InnerText;
    }
}
