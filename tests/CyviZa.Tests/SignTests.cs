/*
 * Signs XML through TORVOVIO using the keys that the static constructor writes as <index>.pem
 * under a fresh HSM_KEY_DIR: an RSA key at index 16 and an SM2 key at index 0, each with its own
 * self-signed certificate. SignAndCheck opens the device, signs, closes it, and then checks one
 * envelope signature independently with BouncyCastle. It verifies KeyName, the embedded
 * certificate, the signature over the in-scope canonical SignedInfo, and the digest over the
 * document without its signature. It returns the signed XML so a test can sign it again. Other
 * tests cover a missing or mismatched key and the message box that ShowMessage opens.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Security.Cryptography.Xml;
using CyviZa;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

public class SignTests
{
    private const string Ds = "http://www.w3.org/2000/09/xmldsig#";
    private const string Xml = "<CEB311Message xmlns=\"http://www.chinaport.gov.cn/ceb\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" guid=\"g-1\"><Order><Id>42</Id></Order></CEB311Message>";

    /// <summary>
    /// The GUID gives each run its own key directory, so keys from another run are never picked up.
    /// </summary>
    private static readonly string KeyDir = Path.Combine(Path.GetTempPath(), "cyviza-hsm-" + Guid.NewGuid().ToString("N"));
    private static readonly X509Certificate RsaCert;
    private static readonly X509Certificate Sm2Cert;

    static SignTests()
    {
        Directory.CreateDirectory(KeyDir);
        // The variable is set before any TORVOVIO is created, so the device finds the keys written
        // below.
        Environment.SetEnvironmentVariable("HSM_KEY_DIR", KeyDir);
        var rsaGen = new RsaKeyPairGenerator();
        rsaGen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
        RsaCert = Store(rsaGen.GenerateKeyPair(), 16, "SHA1WITHRSA");
        var ecGen = new ECKeyPairGenerator();
        ecGen.Init(new ECKeyGenerationParameters(GMObjectIdentifiers.sm2p256v1, new SecureRandom()));
        Sm2Cert = Store(ecGen.GenerateKeyPair(), 0, "SM3WITHSM2");
    }

    private static X509Certificate Store(AsymmetricCipherKeyPair pair, int index, string algorithm)
    {
        using (var writer = new StreamWriter(Path.Combine(KeyDir, index + ".pem")))
        {
            new PemWriter(writer).WriteObject(pair.Private);
        }
        var gen = new X509V3CertificateGenerator();
        var name = new X509Name("CN=Test Enterprise");
        // Serials differ by key index; SignAndCheck parses KeyName as hexadecimal and compares it
        // with this serial.
        gen.SetSerialNumber(BigInteger.ValueOf(0x1A2B3C4D + index));
        gen.SetIssuerDN(name);
        gen.SetSubjectDN(name);
        gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        gen.SetNotAfter(DateTime.UtcNow.AddYears(1));
        gen.SetPublicKey(pair.Public);
        return gen.Generate(new Asn1SignatureFactory(algorithm, pair.Private));
    }

    private static string Canonical(XmlDocument doc)
    {
        var transform = new XmlDsigC14NTransform();
        transform.LoadInput(doc);
        using (var reader = new StreamReader((Stream)transform.GetOutput(typeof(Stream))))
        {
            return reader.ReadToEnd();
        }
    }

    private static XmlDocument Load(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml(xml);
        return doc;
    }

    /// <summary>
    /// DoFinal also resets the digest, so each call starts fresh.
    /// </summary>
    private static byte[] Hash(IDigest digest, string text)
    {
        byte[] data = Encoding.UTF8.GetBytes(text), hash = new byte[digest.GetDigestSize()];
        digest.BlockUpdate(data, 0, data.Length);
        digest.DoFinal(hash, 0);
        return hash;
    }

    /// <summary>
    /// sign receives the open device, the UTF-8 XML bytes and the certificate as Base64; verifier
    /// is a BouncyCastle signer name matching the key type.
    /// </summary>
    private static string SignAndCheck(Func<TORVOVIO, byte[], string, Result> sign, string xml, X509Certificate cert, IDigest digest, string verifier)
    {
        var hsm = new TORVOVIO();
        Assert.Equal(0, hsm.OpenDevice().code);
        Result result = sign(hsm, Encoding.UTF8.GetBytes(xml), Convert.ToBase64String(cert.GetEncoded()));
        // The device is closed before the asserts, so a failing check does not leave it open.
        hsm.CloseDevice();
        Assert.Equal(0, result.code);
        string signedXml = Encoding.UTF8.GetString(result.data);

        XmlDocument signedDoc = Load(signedXml);
        var ns = new XmlNamespaceManager(signedDoc.NameTable);
        ns.AddNamespace("ds", Ds);
        XmlNodeList signatures = signedDoc.SelectNodes("//ds:Signature", ns);
        Assert.Equal(1, signatures.Count);
        XmlElement signature = (XmlElement)signatures[0];
        // KeyName must be the certificate serial written in hexadecimal.
        Assert.Equal(cert.SerialNumber, new BigInteger(signature.SelectSingleNode("ds:KeyInfo/ds:KeyName", ns).InnerText, 16));
        Assert.Equal(Convert.ToBase64String(cert.GetEncoded()), signature.SelectSingleNode("ds:KeyInfo/ds:X509Data/ds:X509Certificate", ns).InnerText);

        // The signature value is the HSM key's signature over SignedInfo canonicalized with the
        // namespaces in scope where it stands, as a verifier reads it.
        var signedInfo = (XmlElement)signature.SelectSingleNode("ds:SignedInfo", ns).Clone();
        foreach (XmlAttribute declaration in signedDoc.DocumentElement.Attributes)
        {
            // Only declarations that SignedInfo lacks are copied, so its own declarations are not
            // overwritten by the root's.
            if (declaration.Name.StartsWith("xmlns") && !signedInfo.HasAttribute(declaration.Name))
            {
                signedInfo.SetAttribute(declaration.Name, declaration.Value);
            }
        }
        ISigner check = SignerUtilities.GetSigner(verifier);
        check.Init(false, cert.GetPublicKey());
        byte[] signedBytes = Encoding.UTF8.GetBytes(Canonical(Load(signedInfo.OuterXml)));
        check.BlockUpdate(signedBytes, 0, signedBytes.Length);
        Assert.True(check.VerifySignature(Convert.FromBase64String(signature.SelectSingleNode("ds:SignatureValue", ns).InnerText)));

        // The digest covers the canonical document without its signature.
        signature.ParentNode.RemoveChild(signature);
        // Removing the Signature from signedDoc leaves the earlier SignedInfo clone intact, and
        // the DigestValue is read from that clone.
        Assert.Equal(Convert.ToBase64String(Hash(digest, Canonical(signedDoc))), signedInfo.SelectSingleNode("ds:Reference/ds:DigestValue", ns).InnerText);
        return signedXml;
    }

    [Fact]
    public void Rsa1024SignReplacesAnEarlierSignatureWithAnRsaSha1One()
    {
        const string xml = "<Message xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Head><Id>7</Id></Head></Message>";
        // Index 16 holds the RSA key; signing the output a second time checks through
        // SignAndCheck's single-Signature assert that the earlier signature is replaced.
        Func<TORVOVIO, byte[], string, Result> sign = (hsm, data, cert) => new Sign(hsm).Rsa1024Sign(data, cert, 16);
        string once = SignAndCheck(sign, xml, RsaCert, new Sha1Digest(), "SHA-1withRSA");
        string twice = SignAndCheck(sign, once, RsaCert, new Sha1Digest(), "SHA-1withRSA");
        Assert.Contains("xmldsig#rsa-sha1", twice);
    }

    [Fact]
    public void Sm2SignEnvelopesAnSm2Sm3Signature()
    {
        // Index 0 holds the SM2 key, so the digest is SM3 and the method URI names sm2-sm3.
        string signedXml = SignAndCheck((hsm, data, cert) => new SignSm2(hsm).Sm2Sign(data, cert, 0), Xml, Sm2Cert, new SM3Digest(), "SM3withSM2");
        Assert.Contains("xmldsig#sm2-sm3", signedXml);
    }

    [Fact]
    public void SigningTakesOnlyTheRootsDeclarationsWhenChildrenDeclareTheirOwnPrefix()
    {
        // Head and Body bind the prefix h to different URIs, so only the root's declarations are
        // in scope at SignedInfo, and both algorithms must still verify.
        const string xml = "<Message xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Head xmlns:h=\"urn:head\"><h:Id>7</h:Id></Head><Body xmlns:h=\"urn:body\"><h:Id>8</h:Id></Body></Message>";
        SignAndCheck((hsm, data, cert) => new Sign(hsm).Rsa1024Sign(data, cert, 16), xml, RsaCert, new Sha1Digest(), "SHA-1withRSA");
        SignAndCheck((hsm, data, cert) => new SignSm2(hsm).Sm2Sign(data, cert, 0), xml, Sm2Cert, new SM3Digest(), "SM3withSM2");
    }

    [Fact]
    public void SigningFailsWithTheHsmsCodeWhenTheKeyIsMissingOrOfAnotherKind()
    {
        var hsm = new TORVOVIO();
        // The open result is not checked, because both calls are expected to fail anyway.
        hsm.OpenDevice();
        string cert = Convert.ToBase64String(RsaCert.GetEncoded());
        // No 99.pem exists, so the device reports a nonzero code.
        Assert.NotEqual(0, new Sign(hsm).Rsa1024Sign(Encoding.UTF8.GetBytes(Xml), cert, 99).code);
        // Index 16 holds an RSA key, so an SM2 signature with it must fail and return no data.
        Result wrongKind = new SignSm2(hsm).Sm2Sign(Encoding.UTF8.GetBytes(Xml), cert, 16);
        Assert.NotEqual(0, wrongKind.code);
        Assert.Null(wrongKind.data);
    }

    [Fact]
    public void ShowMessageOpensAMessageBox()
    {
        string shown = null;
        // ShowMessage blocks while its box is open, so a WinForms timer on the same STA thread
        // checks every 200 ms, records the title of the first open form and closes it, which lets
        // ShowMessage return.
        var thread = new Thread(() =>
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    shown = form.Text;
                    form.Close();
                    break;
                }
            };
            timer.Start();
            // ShowMessage uses no device, so Sign is built with null.
            new Sign(null).ShowMessage("signed");
            timer.Stop();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        // The 30-second join keeps a box that never closes from hanging the test run.
        Assert.True(thread.Join(30000));
        Assert.Equal("消息提示", shown);
    }
}
