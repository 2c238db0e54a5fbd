/*
 * Signs an XML message string with the secure card and returns it canonicalized, with a
 * ds:Signature inserted before the root's closing tag, or an empty string on any failure.
 * DoRSASign and DoSign share one sequence: read the root name, verify the PIN, digest the
 * canonical input, and sign the SignedInfo text from CreateSignedInfoXml. They then fetch the
 * certificate number and certificate, build the Signature with SignatureXMLByW3C, splice it into
 * the raw string and canonicalize. They differ in the digest call and the methods named: SHA-1
 * with RSA-SHA1, or the SM3 and SM2-SM3 defaults.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using DotNet.Base;
using DotNet.Base.Others;
using BrideRo.SecureAPI.SignatureCert;

namespace BrideRo.SecureAPI.W3C
{
    public class SignatureCert
    {
        /// <summary>
        /// Every exception, including the rethrown parse error, is caught by the outer handler,
        /// logged and turned into an empty string, as are failed card calls.
        /// </summary>
        public static string DoRSASign(string xml, string password)
        {
            try
            {
                //读取根节点名用于签名拼接
                string rootNodeName = string.Empty;
                try
                {
                    // Parsed only to learn the root's qualified name, which later locates the
                    // closing tag in the raw string; the string, not this document, is what gets
                    // signed.
                    var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                    doc.LoadXml(xml);
                    if (doc.DocumentElement != null)
                        rootNodeName = doc.DocumentElement.Name;
                }
                catch (Exception ex)
                {
                    throw new Exception("对原始XML签名时出错，ERROR：" + ex.Message);
                }
                //加载证书
                if (!SecureCardUtils.SpcVerifyPin(password).IsSuccess) return string.Empty;

                // The digest is taken over the canonical input, the form the verifier digests once
                // the enveloped signature is removed from the output.
                ResultValue digestText = SecureCardUtils.SpcSha1Digest(XmlDsigExcC14NTransformUtils.XmlC14NTransform(xml));

                //获得数字签名
                if (!digestText.IsSuccess)
                    return string.Empty;

                // SignedInfo names SHA-1 and RSA-SHA1 so it agrees with the SpcSha1Digest value it
                // carries.
                ResultValue signedData = SecureCardUtils.SpcSignData(CreateSignedInfoXml(digestText.Message, DigestMethod.Sha1, SignatureMethod.RsaSha1));
                if (!signedData.IsSuccess)
                    return string.Empty;

                ResultValue certNo = SecureCardUtils.SpcGetCertNo();
                if (!certNo.IsSuccess)
                    return string.Empty;
                ResultValue x509Text = SecureCardUtils.SpcGetSignCert();
                //创建签名节点
                string signature = new SignatureXMLByW3C(digestText.Message, signedData.Message, certNo.Message, x509Text.Message, DigestMethod.Sha1, SignatureMethod.RsaSha1).CreateSignatureXml();
                //获取签名前的报文
                int insertIndex = xml.LastIndexOf("</" + rootNodeName + ">", StringComparison.Ordinal);
                // Example: for a message ending in </p:Msg>, the text before the last </p:Msg> is
                // kept, then the Signature and </p:Msg> follow. Anything after the original
                // closing tag is dropped, and a missing tag makes the index -1, so Substring
                // throws into the catch.
                string beforeStr = xml.Substring(0, insertIndex);
                //合并签名串
                string signedXml = beforeStr + signature + "</" + rootNodeName + ">";
                // Canonicalization runs after the splice, so the signature block and the message
                // come out in the form the digest was taken over.
                return XmlDsigExcC14NTransformUtils.XmlC14NTransform(signedXml);
            }
            catch (Exception ex)
            {
                LogTextUtils.Write(ex.ToString());
                return string.Empty;
            }
        }

        //海关SM2
        public static string DoSign(string xml, string password)
        {
            try
            {
                //读取根节点名用于签名拼接
                string rootNodeName = string.Empty;
                try
                {
                    var doc = new XmlDocument { PreserveWhitespace = false, XmlResolver = null };
                    doc.LoadXml(xml);
                    if (doc.DocumentElement != null)
                        rootNodeName = doc.DocumentElement.Name;
                }
                catch (Exception ex)
                {
                    throw new Exception("对原始XML签名时出错，ERROR：" + ex.Message); 
                }
                //加载证书
                if (!SecureCardUtils.SpcVerifyPin(password).IsSuccess) return string.Empty;

                // Same flow as DoRSASign but with an SM3 digest of the canonical input.
                ResultValue digestText = SecureCardUtils.GetSM3Digest(XmlDsigExcC14NTransformUtils.XmlC14NTransform(xml));

                //获得数字签名
                if (!digestText.IsSuccess)
                    return string.Empty;

                // No method names are passed, so SignedInfo keeps the SM3 and SM2-SM3 defaults
                // that fit GetSM3Digest.
                ResultValue signedData = SecureCardUtils.SpcSignData(CreateSignedInfoXml(digestText.Message));
                if (!signedData.IsSuccess)
                    return string.Empty;

                ResultValue certNo = SecureCardUtils.SpcGetCertNo();
                if (!certNo.IsSuccess)
                    return string.Empty;
                // An empty certificate text makes SignatureXMLByW3C leave X509Data out of KeyInfo.
                ResultValue x509Text = SecureCardUtils.SpcGetSignCert();
                //创建签名节点
                string signature = new SignatureXMLByW3C(digestText.Message, signedData.Message, certNo.Message, x509Text.Message).CreateSignatureXml();
                //获取签名前的报文
                int insertIndex = xml.LastIndexOf("</" + rootNodeName + ">", StringComparison.Ordinal);
                string beforeStr = xml.Substring(0, insertIndex);
                //合并签名串
                string signedXml = beforeStr + signature + "</" + rootNodeName + ">";
                return XmlDsigExcC14NTransformUtils.XmlC14NTransform(signedXml);
            }
            catch (Exception ex)
            {
                LogTextUtils.Write(ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Serializes a SignedInfo carrying the digest, with null method arguments keeping the SM3
        /// and SM2-SM3 defaults, then canonicalizes it; the returned string is what the card signs.
        /// </summary>
        public static string CreateSignedInfoXml(string digestValue, string digestMethod = null, string signatureMethod = null)
        {
            //创建签名XML节点
            var signedInfo = new SignedInfo(digestMethod, signatureMethod) { Reference = { DigestValue = digestValue } };
            //去除类型/命名空间/标准xml版本
            var ns = new XmlSerializerNamespaces();
            ns.Add("ds", "http://www.w3.org/2000/09/xmldsig#");
            ns.Add("ceb", "http://www.chinaport.gov.cn/ceb");
            ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            // Tabs are removed before canonicalization, which would otherwise keep them as
            // whitespace text.
            string signedInfoStr = SerializeUtils.SerializerToSignatureCert(signedInfo, ns, true).Replace("\t", "");
            return XmlDsigExcC14NTransformUtils.XmlC14NTransform(signedInfoStr);
        }
    }
}
