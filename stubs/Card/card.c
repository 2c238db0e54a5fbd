/*
 * Stand-in for the IC-card reader's driver: cus\SPSecureAPI.dll and cus\Sign.dll (both map here,
 * see BrideRo.SecureAPI.dll.config). It is not the card: it holds a certificate, its private key
 * and a PIN that settings (environment variables) name, and does the card's digests, signatures,
 * checks and encryption for real with OpenSSL's libcrypto.
 *   CARD_CERT      the signing certificate (PEM or DER file)          required by SpcInitEnvEx
 *   CARD_KEY       its private key (PEM file, SM2 or RSA)             required by SpcInitEnvEx
 *   CARD_PIN       the card's PIN                                     required by SpcInitEnvEx
 *   CARD_ENV_CERT  the encryption certificate (default: CARD_CERT)
 *   The card fields are read from the certificate's subject: serialNumber, OU, O, CN and
 *   businessCategory.
 *   CARD_ATTACH_INFO  the card's attached information (text)
 * Signatures are SM3withSM2 (ID 1234567812345678) for an SM2 key, SHA1withRSA for an RSA key. As on
 * the card, a signature or decryption needs a PIN check just before it. Names are given out in GBK.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <openssl/bio.h>
#include <openssl/evp.h>
#include <openssl/objects.h>
#include <openssl/pem.h>
#include <openssl/x509.h>

#define SPC_OK 0
#define SPC_ERR_PARAM 0x0A000001
#define SPC_ERR_NO_CARD 0x0A000002
#define SPC_ERR_NOT_INIT 0x0A000003
#define SPC_ERR_PIN 0x0A000004
#define SPC_ERR_NOT_LOGIN 0x0A000005
#define SPC_ERR_BUFFER 0x0A000006
#define SPC_ERR_CRYPTO 0x0A000007
#define SPC_ERR_VERIFY 0x0A000008
#define SPC_ERR_NO_DATA 0x0A000009

#define SGD_RSA 0x00010000
#define SGD_SM2_1 0x00020100

static const char *SM2_ID = "1234567812345678";

static X509 *card_cert = NULL;
static EVP_PKEY *card_key = NULL;
static char *card_pin = NULL;
static int inited = 0;
static int logged_in = 0;
static char init_priority[64];

static X509 *read_cert(const unsigned char *data, long len)
{
    BIO *bio = BIO_new_mem_buf(data, (int)len);
    X509 *cert = PEM_read_bio_X509(bio, NULL, NULL, NULL);
    if (cert == NULL) {
        const unsigned char *p = data;
        cert = d2i_X509(NULL, &p, len);
    }
    BIO_free(bio);
    return cert;
}

static X509 *read_cert_file(const char *path)
{
    X509 *cert = NULL;
    BIO *bio = path ? BIO_new_file(path, "rb") : NULL;
    if (bio != NULL) {
        BUF_MEM *mem;
        BIO *all = BIO_new(BIO_s_mem());
        char chunk[4096];
        int n;
        while ((n = BIO_read(bio, chunk, sizeof(chunk))) > 0)
            BIO_write(all, chunk, n);
        BIO_get_mem_ptr(all, &mem);
        cert = read_cert((unsigned char *)mem->data, (long)mem->length);
        BIO_free(all);
        BIO_free(bio);
    }
    return cert;
}

/* Loads the certificate, key and PIN that the settings name; the PIN only once a process, so a
 * changed PIN holds. */
static unsigned int load_card(void)
{
    if (card_cert != NULL && card_key != NULL)
        return SPC_OK;
    const char *key_path = getenv("CARD_KEY");
    const char *pin = getenv("CARD_PIN");
    X509 *cert = read_cert_file(getenv("CARD_CERT"));
    BIO *bio = key_path ? BIO_new_file(key_path, "r") : NULL;
    EVP_PKEY *key = bio ? PEM_read_bio_PrivateKey(bio, NULL, NULL, NULL) : NULL;
    BIO_free(bio);
    if (cert == NULL || key == NULL || (pin == NULL && card_pin == NULL)) {
        X509_free(cert);
        EVP_PKEY_free(key);
        return SPC_ERR_NO_CARD;
    }
    card_cert = cert;
    card_key = key;
    if (card_pin == NULL)
        card_pin = strdup(pin);
    return SPC_OK;
}

static int is_sm2(EVP_PKEY *key)
{
    if (EVP_PKEY_is_a(key, "SM2"))
        return 1;
    char group[64];
    return EVP_PKEY_is_a(key, "EC")
        && EVP_PKEY_get_utf8_string_param(key, "group", group, sizeof(group), NULL)
        && strcmp(group, "SM2") == 0;
}

static unsigned int put(unsigned char *out, unsigned int *out_len, const void *data, size_t len)
{
    if (out_len == NULL)
        return SPC_ERR_PARAM;
    if (out == NULL || *out_len < len) {
        *out_len = (unsigned int)len;
        return SPC_ERR_BUFFER;
    }
    memcpy(out, data, len);
    *out_len = (unsigned int)len;
    return SPC_OK;
}

/* Gives out UTF-8 text in GBK, as the card's driver does. */
static unsigned int put_gbk(unsigned char *out, unsigned int *out_len, const char *text)
{
    size_t in_left = strlen(text), out_left = in_left * 2 + 1;
    char *buf = malloc(out_left), *in = (char *)text, *dst = buf;
    iconv_t cd = iconv_open("GBK", "UTF-8");
    unsigned int ret = SPC_ERR_PARAM;
    if (cd != (iconv_t)-1 && iconv(cd, &in, &in_left, &dst, &out_left) != (size_t)-1)
        ret = put(out, out_len, buf, (size_t)(dst - buf));
    if (cd != (iconv_t)-1)
        iconv_close(cd);
    free(buf);
    return ret;
}

/* A card field: the certificate subject's entry. */
static unsigned int put_field(unsigned char *out, unsigned int *out_len, int nid)
{
    if (!inited)
        return SPC_ERR_NOT_INIT;
    X509_NAME *subject = X509_get_subject_name(card_cert);
    int index = X509_NAME_get_index_by_NID(subject, nid, -1);
    unsigned char *utf8 = NULL;
    if (index < 0 || ASN1_STRING_to_UTF8(&utf8, X509_NAME_ENTRY_get_data(X509_NAME_get_entry(subject, index))) < 0)
        return SPC_ERR_NO_DATA;
    unsigned int ret = put_gbk(out, out_len, (char *)utf8);
    OPENSSL_free(utf8);
    return ret;
}

static unsigned int put_cert(unsigned char *out, unsigned int *out_len, X509 *cert)
{
    unsigned char *der = NULL;
    int len = i2d_X509(cert, &der);
    if (len <= 0)
        return SPC_ERR_CRYPTO;
    unsigned int ret = put(out, out_len, der, (size_t)len);
    OPENSSL_free(der);
    return ret;
}

static unsigned int digest(const EVP_MD *md, const unsigned char *in, unsigned int in_len, unsigned char *out, unsigned int *out_len)
{
    unsigned char hash[EVP_MAX_MD_SIZE];
    unsigned int len = 0;
    if (!inited)
        return SPC_ERR_NOT_INIT;
    if (in == NULL && in_len > 0)
        return SPC_ERR_PARAM;
    if (!EVP_Digest(in, in_len, hash, &len, md, NULL))
        return SPC_ERR_CRYPTO;
    return put(out, out_len, hash, len);
}

/* Signs (sign = 1) or checks data: SM3withSM2 with the standard ID for SM2, SHA1withRSA for RSA. */
static int digest_sign(int sign, EVP_PKEY *key, const unsigned char *in, unsigned int in_len, unsigned char *sig, size_t *sig_len)
{
    EVP_MD_CTX *md_ctx = EVP_MD_CTX_new();
    EVP_PKEY_CTX *pctx = NULL;
    int ok;
    if (is_sm2(key)) {
        pctx = EVP_PKEY_CTX_new(key, NULL);
        ok = pctx && EVP_PKEY_CTX_set1_id(pctx, SM2_ID, strlen(SM2_ID)) > 0;
        EVP_MD_CTX_set_pkey_ctx(md_ctx, pctx);
        ok = ok && (sign ? EVP_DigestSignInit(md_ctx, NULL, EVP_sm3(), NULL, key) : EVP_DigestVerifyInit(md_ctx, NULL, EVP_sm3(), NULL, key)) > 0;
    } else {
        ok = (sign ? EVP_DigestSignInit(md_ctx, NULL, EVP_sha1(), NULL, key) : EVP_DigestVerifyInit(md_ctx, NULL, EVP_sha1(), NULL, key)) > 0;
    }
    ok = ok && (sign ? EVP_DigestSign(md_ctx, sig, sig_len, in, in_len) : EVP_DigestVerify(md_ctx, sig, *sig_len, in, in_len)) == 1;
    EVP_MD_CTX_free(md_ctx);
    EVP_PKEY_CTX_free(pctx);
    return ok;
}

/* Signs data with the card's key into out; the PIN check before it is used up. */
static unsigned int card_sign(int hashed, const unsigned char *in, unsigned int in_len, unsigned char *out, unsigned int *out_len)
{
    unsigned char sig[1024];
    size_t sig_len = sizeof(sig);
    int ok;
    if (!logged_in)
        return SPC_ERR_NOT_LOGIN;
    if (in == NULL || out_len == NULL)
        return SPC_ERR_PARAM;
    logged_in = 0;
    if (hashed) {
        EVP_PKEY_CTX *ctx = EVP_PKEY_CTX_new(card_key, NULL);
        ok = ctx && EVP_PKEY_sign_init(ctx) > 0 && EVP_PKEY_sign(ctx, sig, &sig_len, in, in_len) > 0;
        EVP_PKEY_CTX_free(ctx);
    } else {
        ok = digest_sign(1, card_key, in, in_len, sig, &sig_len);
    }
    return ok ? put(out, out_len, sig, sig_len) : SPC_ERR_CRYPTO;
}

/* Checks a signature with the given certificate's public key. */
static unsigned int check_sign(int hashed, const unsigned char *cert_data, unsigned int cert_len, const unsigned char *in, unsigned int in_len, const unsigned char *sig, unsigned int sig_len)
{
    if (cert_data == NULL || in == NULL || sig == NULL)
        return SPC_ERR_PARAM;
    X509 *cert = read_cert(cert_data, cert_len);
    if (cert == NULL)
        return SPC_ERR_PARAM;
    EVP_PKEY *key = X509_get0_pubkey(cert);
    int ok;
    size_t len = sig_len;
    if (hashed) {
        EVP_PKEY_CTX *ctx = EVP_PKEY_CTX_new(key, NULL);
        ok = ctx && EVP_PKEY_verify_init(ctx) > 0 && EVP_PKEY_verify(ctx, sig, sig_len, in, in_len) == 1;
        EVP_PKEY_CTX_free(ctx);
    } else {
        ok = digest_sign(0, key, in, in_len, (unsigned char *)sig, &len);
    }
    X509_free(cert);
    return ok ? SPC_OK : SPC_ERR_VERIFY;
}

unsigned int SpcInitEnvEx(void)
{
    unsigned int ret = load_card();
    inited = ret == SPC_OK;
    logged_in = 0;
    return ret;
}

unsigned int SpcClearEnv(void)
{
    X509_free(card_cert);
    EVP_PKEY_free(card_key);
    card_cert = NULL;
    card_key = NULL;
    inited = 0;
    logged_in = 0;
    return SPC_OK;
}

unsigned int SpcVerifyPIN(const unsigned char *pin, unsigned int pin_len)
{
    if (!inited)
        return SPC_ERR_NOT_INIT;
    logged_in = pin != NULL && strlen(card_pin) == pin_len && memcmp(card_pin, pin, pin_len) == 0;
    return logged_in ? SPC_OK : SPC_ERR_PIN;
}

unsigned int SpcGetCardID(unsigned char *out, unsigned int *out_len)
{
    return put_field(out, out_len, NID_serialNumber);
}

unsigned int SpcGetEntName(unsigned char *out, unsigned int *out_len)
{
    return put_field(out, out_len, NID_organizationName);
}

unsigned int SpcGetUName(unsigned char *out, unsigned int *out_len)
{
    return put_field(out, out_len, NID_commonName);
}

/* The signing certificate's serial number, in hex. */
unsigned int SpcGetCertNo(unsigned char *out, unsigned int *out_len)
{
    if (!inited)
        return SPC_ERR_NOT_INIT;
    BIGNUM *bn = ASN1_INTEGER_to_BN(X509_get0_serialNumber(card_cert), NULL);
    char *hex = bn ? BN_bn2hex(bn) : NULL;
    unsigned int ret = hex ? put(out, out_len, hex, strlen(hex)) : SPC_ERR_CRYPTO;
    OPENSSL_free(hex);
    BN_free(bn);
    return ret;
}

/* The signing certificate, DER. */
unsigned int SpcGetSignCert(unsigned char *out, unsigned int *out_len)
{
    return inited ? put_cert(out, out_len, card_cert) : SPC_ERR_NOT_INIT;
}

unsigned int SpcGetDevAsymAlgoFlag(uint64_t *flag)
{
    if (!inited)
        return SPC_ERR_NOT_INIT;
    if (flag == NULL)
        return SPC_ERR_PARAM;
    *flag = is_sm2(card_key) ? SGD_SM2_1 : SGD_RSA;
    return SPC_OK;
}

unsigned int SpcSHA1Digest(const unsigned char *in, unsigned int in_len, unsigned char *out, unsigned int *out_len)
{
    return digest(EVP_sha1(), in, in_len, out, out_len);
}

unsigned int SpcSignData(const unsigned char *in, unsigned int in_len, unsigned char *out, unsigned int *out_len)
{
    return inited ? card_sign(0, in, in_len, out, out_len) : SPC_ERR_NOT_INIT;
}

unsigned int SpcVerifySignData(const unsigned char *cert, unsigned int cert_len, const unsigned char *in, unsigned int in_len, const unsigned char *sig, unsigned int sig_len)
{
    return check_sign(0, cert, cert_len, in, in_len, sig, sig_len);
}

/* Base64 on one line. */
unsigned int SpcEncodePEM(const unsigned char *in, unsigned int in_len, unsigned char *out, unsigned int *out_len)
{
    if (in == NULL && in_len > 0)
        return SPC_ERR_PARAM;
    unsigned char *text = malloc(4 * ((in_len + 2) / 3) + 1);
    int len = EVP_EncodeBlock(text, in, (int)in_len);
    unsigned int ret = put(out, out_len, text, (size_t)len);
    free(text);
    return ret;
}

/* Base64, line breaks and other white space skipped. */
unsigned int SpcDecodePEM(const unsigned char *in, unsigned int in_len, unsigned char *out, unsigned int *out_len)
{
    if (in == NULL && in_len > 0)
        return SPC_ERR_PARAM;
    unsigned char *text = calloc(in_len + 1, 1), *data = malloc(in_len + 1);
    unsigned int n = 0, i, ret = SPC_ERR_PARAM;
    for (i = 0; i < in_len; i++)
        if (in[i] != '\r' && in[i] != '\n' && in[i] != ' ' && in[i] != '\t')
            text[n++] = in[i];
    int len = n % 4 == 0 ? EVP_DecodeBlock(data, text, (int)n) : -1;
    if (len >= 0) {
        if (n > 0 && text[n - 1] == '=')
            len--;
        if (n > 1 && text[n - 2] == '=')
            len--;
        ret = put(out, out_len, data, (size_t)len);
    }
    free(text);
    free(data);
    return ret;
}

/* ---- The other calls of WSSPSecureAPI ---- */

unsigned int SpcSetInitEnvPriority(const char *priority)
{
    if (priority == NULL || strlen(priority) >= sizeof(init_priority))
        return SPC_ERR_PARAM;
    strcpy(init_priority, priority);
    return SPC_OK;
}

/* The old PIN must be the card's; the new one holds for the rest of the process. */
unsigned int SpcChangePIN(const unsigned char *old_pin, unsigned int old_len, const unsigned char *new_pin, unsigned int new_len)
{
    unsigned int ret = SpcVerifyPIN(old_pin, old_len);
    logged_in = 0;
    if (ret != SPC_OK)
        return ret;
    if (new_pin == NULL || new_len == 0)
        return SPC_ERR_PARAM;
    free(card_pin);
    card_pin = strndup((const char *)new_pin, new_len);
    return SPC_OK;
}

unsigned int SpcGetCardAttachInfo(unsigned char *out, unsigned int *out_len)
{
    const char *info = getenv("CARD_ATTACH_INFO");
    if (!inited)
        return SPC_ERR_NOT_INIT;
    return info != NULL ? put(out, out_len, info, strlen(info)) : SPC_ERR_NO_DATA;
}

/* The certificate holder: its subject, one line. */
unsigned int SpcGetCardUserInfo(unsigned char *out, unsigned int *out_len)
{
    if (!inited)
        return SPC_ERR_NOT_INIT;
    BIO *bio = BIO_new(BIO_s_mem());
    char *text;
    X509_NAME_print_ex(bio, X509_get_subject_name(card_cert), 0, XN_FLAG_RFC2253 & ~ASN1_STRFLGS_ESC_MSB);
    BIO_write(bio, "", 1);
    BIO_get_mem_data(bio, &text);
    unsigned int ret = put_gbk(out, out_len, text);
    BIO_free(bio);
    return ret;
}

unsigned int SpcGetEntID(unsigned char *out, unsigned int *out_len)
{
    return put_field(out, out_len, NID_organizationalUnitName);
}

unsigned int SpcGetEntMode(unsigned char *out, unsigned int *out_len)
{
    return put_field(out, out_len, NID_businessCategory);
}

/* The encryption certificate, DER. */
unsigned int SpcGetEnvCert(unsigned char *out, unsigned int *out_len)
{
    const char *path = getenv("CARD_ENV_CERT");
    if (!inited)
        return SPC_ERR_NOT_INIT;
    if (path == NULL || *path == 0)
        return put_cert(out, out_len, card_cert);
    X509 *cert = read_cert_file(path);
    unsigned int ret = cert ? put_cert(out, out_len, cert) : SPC_ERR_NO_DATA;
    X509_free(cert);
    return ret;
}

/* The given certificate's validity (the card's when none is given), yyyyMMddHHmmss in UTC. */
unsigned int SpcGetValidTimeFromCert(const unsigned char *cert_data, unsigned int cert_len, char *start, char *end)
{
    struct tm from, to;
    X509 *cert = cert_len > 0 ? read_cert(cert_data, cert_len) : (inited ? X509_dup(card_cert) : NULL);
    if (cert == NULL || start == NULL || end == NULL)
        return cert_len > 0 || inited ? SPC_ERR_PARAM : SPC_ERR_NOT_INIT;
    int ok = ASN1_TIME_to_tm(X509_get0_notBefore(cert), &from) && ASN1_TIME_to_tm(X509_get0_notAfter(cert), &to);
    X509_free(cert);
    if (!ok)
        return SPC_ERR_PARAM;
    strftime(start, 15, "%Y%m%d%H%M%S", &from);
    strftime(end, 15, "%Y%m%d%H%M%S", &to);
    return SPC_OK;
}

/* Encrypts with the given certificate's public key (PKCS#1 v1.5 for RSA, SM2 encryption for SM2). */
unsigned int SpcRSAEncrypt(const unsigned char *cert_data, unsigned int cert_len, const unsigned char *in, unsigned int in_len, unsigned char *out, unsigned int *out_len)
{
    if (cert_data == NULL || in == NULL || out_len == NULL)
        return SPC_ERR_PARAM;
    X509 *cert = read_cert(cert_data, cert_len);
    EVP_PKEY_CTX *ctx = cert ? EVP_PKEY_CTX_new(X509_get0_pubkey(cert), NULL) : NULL;
    size_t len = 0;
    unsigned char *buf = NULL;
    unsigned int ret = cert ? SPC_ERR_CRYPTO : SPC_ERR_PARAM;
    if (ctx && EVP_PKEY_encrypt_init(ctx) > 0 && EVP_PKEY_encrypt(ctx, NULL, &len, in, in_len) > 0) {
        buf = malloc(len);
        if (EVP_PKEY_encrypt(ctx, buf, &len, in, in_len) > 0)
            ret = put(out, out_len, buf, len);
    }
    free(buf);
    EVP_PKEY_CTX_free(ctx);
    X509_free(cert);
    return ret;
}

/* Decrypts with the card's private key; like a signature, it needs a PIN check just before it. */
unsigned int SpcRSADecrypt(const unsigned char *in, unsigned int in_len, unsigned char *out, unsigned int *out_len)
{
    if (!inited)
        return SPC_ERR_NOT_INIT;
    if (!logged_in)
        return SPC_ERR_NOT_LOGIN;
    if (in == NULL || out_len == NULL)
        return SPC_ERR_PARAM;
    logged_in = 0;
    EVP_PKEY_CTX *ctx = EVP_PKEY_CTX_new(card_key, NULL);
    size_t len = 0;
    unsigned char *buf = NULL;
    unsigned int ret = SPC_ERR_CRYPTO;
    if (ctx && EVP_PKEY_decrypt_init(ctx) > 0 && EVP_PKEY_decrypt(ctx, NULL, &len, in, in_len) > 0) {
        buf = malloc(len);
        if (EVP_PKEY_decrypt(ctx, buf, &len, in, in_len) > 0)
            ret = put(out, out_len, buf, len);
    }
    free(buf);
    EVP_PKEY_CTX_free(ctx);
    return ret;
}

unsigned int SpcSM3Digest(const unsigned char *in, unsigned int in_len, unsigned char *out, unsigned int *out_len)
{
    return digest(EVP_sm3(), in, in_len, out, out_len);
}

/* Signs a digest given as it is. */
unsigned int SpcSignDataNoHash(const unsigned char *in, unsigned int in_len, unsigned char *out, unsigned int *out_len)
{
    return inited ? card_sign(1, in, in_len, out, out_len) : SPC_ERR_NOT_INIT;
}

unsigned int SpcVerifySignDataNoHash(const unsigned char *cert, unsigned int cert_len, const unsigned char *in, unsigned int in_len, const unsigned char *sig, unsigned int sig_len)
{
    return check_sign(1, cert, cert_len, in, in_len, sig, sig_len);
}

/* Text for a status, as a BSTR of ANSI text (a length before the characters). */
char *SpcGetErrMsg(unsigned int code)
{
    const char *text;
    switch (code) {
    case SPC_OK: text = "success"; break;
    case SPC_ERR_PARAM: text = "bad parameter"; break;
    case SPC_ERR_NO_CARD: text = "no card: CARD_CERT, CARD_KEY or CARD_PIN cannot be read"; break;
    case SPC_ERR_NOT_INIT: text = "card environment not initialized"; break;
    case SPC_ERR_PIN: text = "wrong PIN"; break;
    case SPC_ERR_NOT_LOGIN: text = "PIN not verified"; break;
    case SPC_ERR_BUFFER: text = "buffer too small"; break;
    case SPC_ERR_CRYPTO: text = "cryptographic operation failed"; break;
    case SPC_ERR_VERIFY: text = "signature check failed"; break;
    case SPC_ERR_NO_DATA: text = "no such data on the card"; break;
    default: text = "unknown error"; break;
    }
    uint32_t len = (uint32_t)strlen(text);
    char *bstr = malloc(sizeof(uint32_t) + len + 1);
    memcpy(bstr, &len, sizeof(uint32_t));
    memcpy(bstr + sizeof(uint32_t), text, len + 1);
    return bstr + sizeof(uint32_t);
}

/* cus\Sign.dll: signs data with the card's key when the password is the card's PIN. */
unsigned int Sign(const unsigned char *src, unsigned int src_len, unsigned char *sign, unsigned int *sign_len, const char *pwd)
{
    unsigned int ret = load_card();
    if (ret != SPC_OK)
        return ret;
    if (pwd == NULL || strcmp(pwd, card_pin) != 0)
        return SPC_ERR_PIN;
    if (src == NULL || sign_len == NULL)
        return SPC_ERR_PARAM;
    unsigned char sig[1024];
    size_t len = sizeof(sig);
    return digest_sign(1, card_key, src, src_len, sig, &len) ? put(sign, sign_len, sig, len) : SPC_ERR_CRYPTO;
}
