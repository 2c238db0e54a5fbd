using System;
using System.Runtime.CompilerServices;
using System.Text;
using BrideRo.SecureAPI;
using Xunit;

/// <summary>
/// Every SecureCardUtils call on the card stand-in.
/// </summary>
[Collection("card")]
public class SecureCardUtilsTests
{
    public SecureCardUtilsTests()
    {
        // Nothing in this class reads a Card member before SpcInitEnvEx, so Card's static
        // constructor is run explicitly to have the key files and settings in place.
        RuntimeHelpers.RunClassConstructor(typeof(Card).TypeHandle);
        Assert.True(SecureCardUtils.SpcInitEnvEx().IsSuccess);
    }

    [Fact]
    public void CardFields_ComeFromTheCertificate()
    {
        Assert.Equal("8930000012345", SecureCardUtils.SpcGetCardId().Message);
        Assert.Equal(Card.CertNo, SecureCardUtils.SpcGetCertNo().Message);
        Assert.Equal("3301961234", SecureCardUtils.SpcGetEntId().Message);
        Assert.Equal("测试贸易有限公司", SecureCardUtils.SpcGetEntName().Message);
        Assert.Equal("张三", SecureCardUtils.SpcGetUName().Message);
        ResultValue flag = SecureCardUtils.GetDevAsymAlgoFlag();
        Assert.Equal("SM2", flag.Message);
        // Message carries the algorithm name and Value carries the matching flag constant.
        Assert.Equal(SGD.SGD_SM2_1, flag.Value);
        ResultValue cert = SecureCardUtils.SpcGetSignCert();
        Assert.Equal(Card.CertBase64, cert.Message);
        Assert.Equal(Card.Cert.GetEncoded(), (byte[])cert.Value);
    }

    [Fact]
    public void Digests_AreSha1OnTheCard_AndSm3InProcess()
    {
        ResultValue sha1 = SecureCardUtils.SpcSha1Digest("中文 abc");
        Assert.Equal(Card.Digest("SHA-1", "中文 abc"), sha1.Message);
        // A SHA-1 digest is 20 bytes, and Message holds the base64 of that same digest.
        Assert.Equal(20, ((byte[])sha1.Value).Length);
        Assert.Equal(Card.Digest("SM3", "中文 abc"), SecureCardUtils.GetSM3Digest("中文 abc").Message);
    }

    [Fact]
    public void Signing_NeedsTheRightPinBeforeEachSignature_AndTheSignaturesCheck()
    {
        ResultValue wrong = SecureCardUtils.SpcVerifyPin("000000");
        Assert.False(wrong.IsSuccess);
        Assert.NotEqual(0u, wrong.Code);
        // Before a correct PIN, signing fails. After a correct PIN one signature succeeds and the
        // next fails, which is why the PIN is verified again before each signature below.
        Assert.False(SecureCardUtils.SpcSignData("text").IsSuccess);

        Assert.True(SecureCardUtils.SpcVerifyPin(Card.Pin).IsSuccess);
        ResultValue text = SecureCardUtils.SpcSignData("订单 text");
        Assert.True(Card.Verifies(Encoding.UTF8.GetBytes("订单 text"), text.Message));
        Assert.False(SecureCardUtils.SpcSignData("again").IsSuccess);

        byte[] bytes = { 1, 2, 3, 250 };
        Assert.True(SecureCardUtils.SpcVerifyPin(Card.Pin).IsSuccess);
        Assert.True(Card.Verifies(bytes, SecureCardUtils.SpcSignBytesData(bytes).Message));
        Assert.True(SecureCardUtils.SpcVerifyPin(Card.Pin).IsSuccess);
        // SpcSignPemData takes base64 text and signs the decoded bytes, so its signature verifies
        // against the raw bytes.
        Assert.True(Card.Verifies(bytes, SecureCardUtils.SpcSignPemData(Convert.ToBase64String(bytes)).Message));

        Assert.True(SecureCardUtils.SpcVerifySignData(Card.CertBase64, "订单 text", text.Message).IsSuccess);
        // Changing a single character of the text makes the check fail.
        Assert.False(SecureCardUtils.SpcVerifySignData(Card.CertBase64, "订单 texT", text.Message).IsSuccess);
    }

    [Fact]
    public void Pem_RoundTrips_AndRefusesWhatIsNotBase64()
    {
        ResultValue pem = SecureCardUtils.SpcEncodePem("报文 <xml/>");
        Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("报文 <xml/>")), pem.Message);
        // Line breaks inserted into the base64 text must not stop the decode.
        Assert.Equal("报文 <xml/>", SecureCardUtils.SpcDecodePem(pem.Message.Insert(4, "\r\n")).Message);
        Assert.False(SecureCardUtils.SpcDecodePem("@@@@").IsSuccess);
    }

    [Fact]
    public void ClearEnv_EndsTheCardSession_AndInitNeedsTheCardSettings()
    {
        Assert.True(SecureCardUtils.SpcClearEnv().IsSuccess);
        // After SpcClearEnv, calls that need the card fail until SpcInitEnvEx runs again.
        Assert.False(SecureCardUtils.SpcGetCardId().IsSuccess);
        Assert.False(SecureCardUtils.SpcSha1Digest("x").IsSuccess);
        string cert = Environment.GetEnvironmentVariable("CARD_CERT");
        // With CARD_CERT pointing at a missing file, initialisation must fail. The finally block
        // restores the setting so the final SpcInitEnvEx leaves the session open for the next
        // test.
        Environment.SetEnvironmentVariable("CARD_CERT", cert + ".missing");
        try
        {
            Assert.False(SecureCardUtils.SpcInitEnvEx().IsSuccess);
        }
        finally
        {
            Environment.SetEnvironmentVariable("CARD_CERT", cert);
        }
        Assert.True(SecureCardUtils.SpcInitEnvEx().IsSuccess);
    }
}
