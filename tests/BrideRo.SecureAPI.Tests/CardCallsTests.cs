using System;
using System.Text;
using System.Threading;
using BrideRo.SecureAPI;
using Org.BouncyCastle.Security;
using Xunit;

/// <summary>
/// The WSSPSecureAPI calls beyond SecureCardUtils, on the card stand-in.
/// </summary>
[Collection("card")]
public class CardCallsTests
{
    /// <summary>
    /// Reading Card.Cert in this static initializer runs Card's static constructor before the first
    /// test constructor calls into WSSPSecureAPI.
    /// </summary>
    private static readonly byte[] Der = Card.Cert.GetEncoded();

    public CardCallsTests()
    {
        Assert.Equal(0u, WSSPSecureAPI.SpcInitEnvEx());
    }

    [Fact]
    public void InitKeyAndCloseKey_OpenTheCard_AndGiveTheLockBack()
    {
        Assert.Equal(0u, WSSPSecureAPI.CloseKey());
        string cardId;
        // After CloseKey on the test thread, the card is closed, so asking for its id must fail.
        Assert.NotEqual(0u, WSSPSecureAPI.SpcGetCardID(out cardId));
        // Both values start at 1, so the assertions also fail if the other thread never assigns
        // them.
        uint init = 1, close = 1;
        // Another thread can take the lock only when CloseKey gave it back.
        var other = new Thread(() => { init = WSSPSecureAPI.InitKey(); WSSPSecureAPI.SpcGetCardID(out cardId); close = WSSPSecureAPI.CloseKey(); });
        other.Start();
        other.Join();
        Assert.Equal(0u, init);
        Assert.Equal(0u, close);
        // The card id is expected to be the certificate subject's SERIALNUMBER.
        Assert.Equal("8930000012345", cardId);
    }

    [Fact]
    public void CardInformation_ComesFromTheCertificate_AndTheSettings()
    {
        string text;
        byte[] bytes;
        // The attached info comes from this setting. It is cleared in finally so later tests see
        // it unset, and the same call must then fail.
        Environment.SetEnvironmentVariable("CARD_ATTACH_INFO", "IC 卡 1");
        try
        {
            Assert.Equal(0u, WSSPSecureAPI.SpcGetCardAttachInfo(out text, out bytes));
            Assert.Equal("IC 卡 1", Encoding.UTF8.GetString(bytes));
        }
        finally
        {
            Environment.SetEnvironmentVariable("CARD_ATTACH_INFO", null);
        }
        Assert.NotEqual(0u, WSSPSecureAPI.SpcGetCardAttachInfo(out text, out bytes));
        Assert.Equal(0u, WSSPSecureAPI.SpcGetCardUserInfo(out text));
        Assert.Contains("O=测试贸易有限公司", text);
        Assert.Contains("CN=张三", text);
        Assert.Equal(0u, WSSPSecureAPI.SpcGetEntID(out text));
        Assert.Equal("3301961234", text);
        Assert.Equal(0u, WSSPSecureAPI.SpcGetEntMode(out text));
        Assert.Equal("I", text);
        Assert.Equal(0u, WSSPSecureAPI.SpcGetEnvCert(out text, out bytes));
        Assert.Equal(Card.CertBase64, text);
        DateTime start, end;
        Assert.Equal(0u, WSSPSecureAPI.GetValidTimeFromCert(Der, out start, out end));
        // Expected to equal the NotBefore and NotAfter set in Card. DateTime equality compares
        // ticks only and ignores Kind, so these Unspecified values match the UTC ones.
        Assert.Equal(new DateTime(2025, 1, 2, 3, 4, 5), start);
        Assert.Equal(new DateTime(2035, 6, 7, 8, 9, 10), end);
    }

    [Fact]
    public void EncryptWithTheCertificate_DecryptsOnTheCard_AfterThePin()
    {
        byte[] secret = Encoding.UTF8.GetBytes("机密 data"), cipher, plain;
        string pem;
        Assert.Equal(0u, WSSPSecureAPI.SpcRSAEncrypt(Der, secret, out cipher, out pem));
        // Encrypting needs only the certificate, but decrypting on the card is refused until the
        // PIN has been verified.
        Assert.NotEqual(0u, WSSPSecureAPI.SpcRSADecrypt(cipher, out plain, out pem));
        Assert.Equal(0u, WSSPSecureAPI.SpcVerifyPIN(Card.Pin));
        Assert.Equal(0u, WSSPSecureAPI.SpcRSADecrypt(cipher, out plain, out pem));
        Assert.Equal(secret, plain);
    }

    [Fact]
    public void Sm3Digest_AndSigningAGivenDigest_Check_AndATamperedOneIsRefused()
    {
        string pem, signature;
        byte[] hash, sign;
        Assert.Equal(0u, WSSPSecureAPI.SpcSM3Digest("报文", out pem, out hash));
        // The card's digest must equal BouncyCastle's SM3 digest of the same UTF-8 bytes.
        Assert.Equal(DigestUtilities.CalculateDigest("SM3", Encoding.UTF8.GetBytes("报文")), hash);
        Assert.Equal(0u, WSSPSecureAPI.SpcVerifyPIN(Card.Pin));
        Assert.Equal(0u, WSSPSecureAPI.SpcSignDataNoHash(hash, out signature, out sign));
        Assert.Equal(0u, WSSPSecureAPI.SpcVerifySignDataNoHash(Card.CertBase64, hash, signature));
        // Flipping one bit of the digest must make the same signature fail.
        hash[0] ^= 1;
        Assert.NotEqual(0u, WSSPSecureAPI.SpcVerifySignDataNoHash(Card.CertBase64, hash, signature));
        // The PIN is verified again before the second signature, since SecureCardUtilsTests shows
        // that a signature without a fresh verification fails.
        Assert.Equal(0u, WSSPSecureAPI.SpcVerifyPIN(Card.Pin));
        Assert.Equal(0u, WSSPSecureAPI.SpcSignDataNoHash0("0123456789abcdef0123456789abcdef", out signature, out sign));
        // The 32-character string is signed as given, so the check passes its UTF-8 bytes as the
        // digest.
        Assert.Equal(0u, WSSPSecureAPI.SpcVerifySignDataNoHash(Card.CertBase64, Encoding.UTF8.GetBytes("0123456789abcdef0123456789abcdef"), signature));
    }

    [Fact]
    public void SignSm2Data_SignsWithTheCardKey_OnlyForTheCardsPin()
    {
        string signature;
        byte[] sign;
        Assert.Equal(0u, WSSPSecureAPI.SignSm2Data("订单", Card.Pin, out signature, out sign));
        Assert.True(Card.Verifies(Encoding.UTF8.GetBytes("订单"), signature));
        // The same data with a wrong PIN must not be signed.
        Assert.NotEqual(0u, WSSPSecureAPI.SignSm2Data("订单", "000000", out signature, out sign));
    }

    [Fact]
    public void ChangePin_NeedsTheOldPin_AndTheNewOneHolds()
    {
        Assert.NotEqual(0u, WSSPSecureAPI.SpcChangePin("000000", "135790"));
        // The first call fails because the old PIN is wrong, so only this call changes the PIN.
        Assert.Equal(0u, WSSPSecureAPI.SpcChangePin(Card.Pin, "135790"));
        try
        {
            Assert.NotEqual(0u, WSSPSecureAPI.SpcVerifyPIN(Card.Pin));
            Assert.Equal(0u, WSSPSecureAPI.SpcVerifyPIN("135790"));
        }
        finally
        {
            // The original PIN is put back so that other tests in the collection can keep using
            // Card.Pin. If this restore failed, every later PIN check would fail too.
            Assert.Equal(0u, WSSPSecureAPI.SpcChangePin("135790", Card.Pin));
        }
    }
}
