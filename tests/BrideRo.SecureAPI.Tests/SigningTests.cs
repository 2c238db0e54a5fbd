/*
 * Runs each signer against the card and the key settings that Card's static constructor prepares,
 * then checks the output the way a verifier would. The batch signers take a file-name-to-XML map
 * and return one CertFileInfo per signed message; Envelopes opens each envelope and pulls out the
 * Base64 message, and AssertSigned recomputes its digest and checks its signature. The
 * single-message signers are checked the same way on their returned XML. Some tests repoint
 * CARD_KEY, CARD_CERT or HSM_KEY_DIR and must restore them in finally, because later tests in the
 * collection read the same variables. SpcClearEnv is called around those changes so the card state
 * is built again from the variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using BrideRo.SecureAPI;
using BrideRo.SecureAPI.Core;
using BrideRo.SecureAPI.SignatureCert;
using BrideRo.SecureAPI.W3C;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

/// <summary>
/// The batch signers and the single-message signers. The card stand-in keeps one state a
/// process, so every class that touches it runs in the one collection "card".
/// </summary>
[Collection("card")]
public class SigningTests
{
    /// <summary>
    /// Doing this in this type's static constructor makes sure the settings exist before any test
    /// reads CARD_KEY or HSM_KEY_DIR directly.
    /// </summary>
    static SigningTests()
    {
        // Card's static constructor makes the card and sets the stand-ins' settings.
        RuntimeHelpers.RunClassConstructor(typeof(Card).TypeHandle);
    }

    /// <summary>
    /// The second message differs only by A1 becoming A2, so a test can tell which signed output
    /// came from b.xml.
    /// </summary>
    private static Dictionary<string, string> TwoMessages()
    {
        return new Dictionary<string, string> { { "a.xml", Card.Xml }, { "b.xml", Card.Xml.Replace("A1", "A2") } };
    }

    /// <summary>
    /// Checks the envelopes of a batch and gives back the signed messages they carry.
    /// </summary>
    private static List<XmlDocument> Envelopes(List<CertFileInfo> infos)
    {
        Assert.NotNull(infos);
        Assert.Equal(2, infos.Count);
        // The ordinal comparison requires the two CertFileNo values to differ and to rise in the
        // order the list is returned.
        Assert.True(string.CompareOrdinal(infos[1].CertFileNo, infos[0].CertFileNo) > 0);
        var messages = new List<XmlDocument>();
        foreach (CertFileInfo info in infos)
        {
            // Each CertFile is a UTF-8 envelope whose header must echo the sender, receiver and
            // message type passed at every call site, with CopMsgId equal to the CertFileNo.
            XmlDocument envelope = Card.Load(Encoding.UTF8.GetString(info.CertFile));
            Assert.Equal("http://www.chinaport.gov.cn/dxp", envelope.DocumentElement.NamespaceURI);
            Assert.Equal(info.CertFileNo, Card.Text(envelope, "CopMsgId"));
            Assert.StartsWith("SENDER01", info.CertFileNo);
            Assert.Equal("SENDER01", Card.Text(envelope, "SenderId"));
            Assert.Equal("RECEIVER", Card.Text(envelope, "ReceiverId"));
            Assert.Equal("CEB311Message", Card.Text(envelope, "MsgType"));
            // The Data element holds the signed message as Base64 of its UTF-8 bytes, so it is
            // decoded twice before parsing.
            messages.Add(Card.Load(Encoding.UTF8.GetString(Convert.FromBase64String(Card.Text(envelope, "Data")))));
        }
        return messages;
    }

    /// <summary>
    /// Checks a message as a verifier does: the digest named in SignedInfo over the canonical
    /// message without its signature, and the signature over SignedInfo canonicalized in place.
    /// </summary>
    private static void AssertSigned(XmlDocument message, string digestAlgorithm)
    {
        // Exactly one ds:Signature is required, so a signer that appended a second one would fail
        // here.
        Assert.Equal(1, message.GetElementsByTagName("Signature", Card.Ds).Count);
        var signedInfo = (XmlElement)message.GetElementsByTagName("SignedInfo", Card.Ds)[0];
        // "SM3" must give a DigestMethod URI ending in #sm3; any other name, such as "SHA-1", must
        // give #sha1.
        Assert.EndsWith(digestAlgorithm == "SM3" ? "#sm3" : "#sha1", ((XmlElement)signedInfo.GetElementsByTagName("DigestMethod", Card.Ds)[0]).GetAttribute("Algorithm"));
        // The message is reparsed before the signature is removed, so the caller's document keeps
        // its signature; the digest is then recomputed over the canonical message without it.
        XmlDocument unsigned = Card.Load(message.OuterXml);
        unsigned.DocumentElement.RemoveChild(unsigned.GetElementsByTagName("Signature", Card.Ds)[0]);
        Assert.Equal(Card.Digest(digestAlgorithm, Canonical(unsigned)), Card.Text(message, "DigestValue"));
        // KeyName and the embedded certificate must both match the card's certificate.
        Assert.Equal(Card.CertNo, Card.Text(message, "KeyName"));
        Assert.Equal(Card.CertBase64, Card.Text(message, "X509Certificate"));
        // SignedInfo parsed alone loses the namespaces it inherits from the root, so the root's
        // xmlns declarations are copied onto it to rebuild the bytes that inclusive C14N gives for
        // SignedInfo inside the document.
        XmlDocument inPlace = Card.Load(signedInfo.OuterXml);
        foreach (XmlAttribute attribute in message.DocumentElement.Attributes)
        {
            if (attribute.Prefix == "xmlns" || attribute.Name == "xmlns")
                inPlace.DocumentElement.SetAttribute(attribute.Name, attribute.Value);
        }
        Assert.True(Card.Verifies(Encoding.UTF8.GetBytes(Canonical(inPlace)), Card.Text(message, "SignatureValue")));
    }

    [Fact]
    public void CustomIkey_SignsEachMessageOnTheCard_AndWrapsItInAnEnvelope()
    {
        // Only the first message is checked in full; the A2 check confirms that the second
        // envelope carries b.xml.
        List<XmlDocument> messages = Envelopes(CustomIkey.DxpMsgSignForXmlPem(TwoMessages(), Card.Pin, "SENDER01", "RECEIVER", "CEB311Message"));
        AssertSigned(messages[0], "SM3");
        Assert.Contains("A2", messages[1].OuterXml);
    }

    [Fact]
    public void CustomIkey_LeavesOutWhatAWrongPinCannotSign_AndGivesNullWithoutACard()
    {
        // A wrong PIN yields an empty list, not null: each message fails on its own and is left
        // out.
        Assert.Empty(CustomIkey.DxpMsgSignForXmlPem(TwoMessages(), "000000", "SENDER01", "RECEIVER", "CEB311Message"));
        string key = Environment.GetEnvironmentVariable("CARD_KEY");
        // Pointing CARD_KEY at a file that does not exist, and clearing the card state, makes the
        // next call fail to open the card, which must yield null.
        Environment.SetEnvironmentVariable("CARD_KEY", key + ".missing");
        try
        {
            SecureCardUtils.SpcClearEnv();
            Assert.Null(CustomIkey.DxpMsgSignForXmlPem(TwoMessages(), Card.Pin, "SENDER01", "RECEIVER", "CEB311Message"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("CARD_KEY", key);
        }
    }

    [Fact]
    public void CustomZenmemexJce_SignsThroughTheSdfDevice()
    {
        // Key index 1 signs with a SHA-1 digest.
        List<XmlDocument> messages = Envelopes(CustomZenmemexJce.DxpMsgSignForXmlPem(TwoMessages(), 1, Card.CertFile, "SENDER01", "RECEIVER", "CEB311Message"));
        AssertSigned(messages[0], "SHA-1");
        // A key index the device does not hold signs nothing.
        Assert.Empty(CustomZenmemexJce.DxpMsgSignForXmlPem(TwoMessages(), 7, Card.CertFile, "SENDER01", "RECEIVER", "CEB311Message"));
    }

    [Fact]
    public void CustomZenmemexSM2_SignsThroughTheHsm_AndGivesNullWhenItCannotOpen()
    {
        // Only the signature count and certificate are checked here; the digest and signature
        // value are not.
        List<XmlDocument> messages = Envelopes(CustomZenmemexSM2.DxpMsgSignForXmlPem(TwoMessages(), 0, Card.CertFile, "SENDER01", "RECEIVER", "CEB311Message"));
        Assert.Equal(1, messages[0].GetElementsByTagName("Signature", Card.Ds).Count);
        Assert.Equal(Card.CertBase64, Card.Text(messages[0], "X509Certificate"));
        string dir = Environment.GetEnvironmentVariable("HSM_KEY_DIR");
        // A key directory that does not exist makes the signer unable to open, so it returns null
        // instead of an empty list.
        Environment.SetEnvironmentVariable("HSM_KEY_DIR", Path.Combine(dir, "missing"));
        try
        {
            Assert.Null(CustomZenmemexSM2.DxpMsgSignForXmlPem(TwoMessages(), 0, Card.CertFile, "SENDER01", "RECEIVER", "CEB311Message"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("HSM_KEY_DIR", dir);
        }
    }

    [Fact]
    public void SignatureCert_DoSign_SignsOneMessageOnTheCard()
    {
        // DoSign needs the card environment set up first, and it reports a wrong PIN or unparsable
        // XML as an empty string rather than throwing.
        Assert.True(SecureCardUtils.SpcInitEnvEx().IsSuccess);
        AssertSigned(Card.Load(SignatureCert.DoSign(Card.Xml, Card.Pin)), "SM3");
        Assert.Equal(string.Empty, SignatureCert.DoSign(Card.Xml, "000000"));
        Assert.Equal(string.Empty, SignatureCert.DoSign("<not xml", Card.Pin));
    }

    [Fact]
    public void SignatureCert_DoRSASign_SignsAsRsaSha1OnAnRsaCard()
    {
        // A throwaway 1024-bit RSA key and a self-signed certificate, valid from a day before now
        // to a day after, are written into Card.Dir so the card can be switched to RSA.
        var gen = new RsaKeyPairGenerator();
        gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
        AsymmetricCipherKeyPair pair = gen.GenerateKeyPair();
        using (var writer = new StreamWriter(Path.Combine(Card.Dir, "rsa.key")))
        {
            new PemWriter(writer).WriteObject(pair.Private);
        }
        var certGen = new X509V3CertificateGenerator();
        certGen.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.One);
        certGen.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=RSA"));
        certGen.SetSubjectDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=RSA"));
        certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        certGen.SetNotAfter(DateTime.UtcNow.AddDays(1));
        certGen.SetPublicKey(pair.Public);
        byte[] der = certGen.Generate(new Asn1SignatureFactory("SHA1WITHRSA", pair.Private)).GetEncoded();
        File.WriteAllBytes(Path.Combine(Card.Dir, "rsa.cer"), der);
        string key = Environment.GetEnvironmentVariable("CARD_KEY"), cert = Environment.GetEnvironmentVariable("CARD_CERT");
        Environment.SetEnvironmentVariable("CARD_KEY", Path.Combine(Card.Dir, "rsa.key"));
        Environment.SetEnvironmentVariable("CARD_CERT", Path.Combine(Card.Dir, "rsa.cer"));
        try
        {
            // Clearing and initialising again makes the card load the RSA key and certificate now
            // named by the variables.
            SecureCardUtils.SpcClearEnv();
            Assert.True(SecureCardUtils.SpcInitEnvEx().IsSuccess);
            XmlDocument signed = Card.Load(SignatureCert.DoRSASign(Card.Xml, Card.Pin));
            // The standard SignedXml verifier, using the generated certificate's public key,
            // checks the whole RSA-SHA1 signature independently of the library under test.
            var signedXml = new SignedXml(signed);
            signedXml.LoadXml((XmlElement)signed.GetElementsByTagName("Signature", Card.Ds)[0]);
            Assert.True(signedXml.CheckSignature(new X509Certificate2(der).PublicKey.Key));
        }
        finally
        {
            Environment.SetEnvironmentVariable("CARD_KEY", key);
            Environment.SetEnvironmentVariable("CARD_CERT", cert);
            // Clearing again after the variables are restored makes later tests load the original
            // key.
            SecureCardUtils.SpcClearEnv();
        }
    }

    [Fact]
    public void Sm2Utils_Sm2Sign_EnvelopsASignatureOverTheCanonicalDocument_AndReplacesAnOldOne()
    {
        Assert.True(SecureCardUtils.SpcInitEnvEx().IsSuccess);
        // The PIN is verified before each Sm2Sign call; the code shows that 0 means success.
        Assert.True(SecureCardUtils.SpcVerifyPin(Card.Pin).IsSuccess);
        Result result = Sm2Utils.Sm2Sign(Encoding.UTF8.GetBytes(Card.Xml));
        Assert.Equal(0, result.code);
        // Signing the signed message again replaces its signature.
        Assert.True(SecureCardUtils.SpcVerifyPin(Card.Pin).IsSuccess);
        // The signed output is signed again, and the single Signature plus a digest equal to the
        // unsigned original show that the old signature was dropped before digesting.
        result = Sm2Utils.Sm2Sign(result.data);
        Assert.Equal(0, result.code);
        XmlDocument signed = Card.Load(Encoding.UTF8.GetString(result.data));
        Assert.Equal(1, signed.GetElementsByTagName("Signature", Card.Ds).Count);

        var unsigned = new XmlDocument();
        unsigned.LoadXml(Card.Xml);
        Assert.Equal(Card.Digest("SM3", Canonical(unsigned)), Card.Text(signed, "DigestValue"));
        Assert.Equal(Card.CertNo, Card.Text(signed, "KeyName"));
        Assert.Equal(Card.CertBase64, Card.Text(signed, "X509Certificate"));
        // Here SignedInfo is canonicalised alone, without the root declarations that AssertSigned
        // copies onto it.
        string signedInfo = Canonical(Card.Load(signed.GetElementsByTagName("SignedInfo", Card.Ds)[0].OuterXml));
        Assert.True(Card.Verifies(Encoding.UTF8.GetBytes(signedInfo), Card.Text(signed, "SignatureValue")));

        // A card that cannot sign (wrong PIN) signs nothing.
        Assert.False(SecureCardUtils.SpcVerifyPin("000000").IsSuccess);
        // After the PIN check fails, signing must give a nonzero code.
        Assert.NotEqual(0, Sm2Utils.Sm2Sign(Encoding.UTF8.GetBytes(Card.Xml)).code);
    }

    /// <summary>
    /// Inclusive C14N without comments; the output stream is read as text with StreamReader's
    /// default UTF-8 decoding.
    /// </summary>
    private static string Canonical(XmlDocument doc)
    {
        var transform = new XmlDsigC14NTransform();
        transform.LoadInput(doc);
        using (var reader = new StreamReader((Stream)transform.GetOutput(typeof(Stream))))
        {
            return reader.ReadToEnd();
        }
    }
}
