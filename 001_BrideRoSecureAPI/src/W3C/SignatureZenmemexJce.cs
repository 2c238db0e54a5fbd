/*
 * Signs an XML message through a device session and a key index, with the certificate read from a
 * file, and returns the canonical signed message or an empty string on failure. DoSign follows the
 * same digest, sign, build and splice steps as the card-based signer, passing the session handle
 * to the digest and sign calls. Both SignedInfo copies name SHA-1 as the digest method and keep
 * the SM2-SM3 signature method.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using DotNet.Base;
using DotNet.Base.Others;
using BrideRo.SecureAPI.SignatureCert;

namespace BrideRo.SecureAPI.W3C
{
    public class SignatureZenmemexJce
    {
        //国密SM2
        public static unsafe string DoSign(void* phSessionHandle, string xml, int keyindex, string certPath)
        {
            try
            {
                //读取根节点名用于签名拼接
                string rootNodeName = string.Empty;
                try
                {
                    var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                    doc.LoadXml(xml);
                    if (doc.DocumentElement != null)
                        rootNodeName = doc.DocumentElement.Name;
                }
                catch (Exception ex)
                {
                    throw new Exception("对原始XML签名时出错，ERROR：" + ex.Message);
                }

                // Loading the certificate file throws if it cannot be read, which the outer catch
                // turns into an empty string. The certificate supplies KeyName and the
                // X509Certificate text.
                var signCert = new X509Certificate(certPath);
                ResultValue digestText = SecureSDFUtils.SpcSha1Digest(phSessionHandle, XmlDsigExcC14NTransformUtils.XmlC14NTransform(xml));
                ResultValue signedData = SecureSDFUtils.SpcSignData(phSessionHandle, keyindex, CreateSignedInfoXml(digestText.Message));
                //获得数字签名
                if (!digestText.IsSuccess)
                    return string.Empty;
                if (!signedData.IsSuccess)
                    return string.Empty;

                ResultValue certNo = SecureSDFUtils.SpcGetCertNo(signCert);
                if (!certNo.IsSuccess)
                    return string.Empty;
                ResultValue x509Text = SecureSDFUtils.SpcGetSignCert(signCert);
                //创建签名节点
                string signature = new SignatureXMLByW3C(digestText.Message, signedData.Message, certNo.Message, x509Text.Message, DigestMethod.Sha1).CreateSignatureXml();
                //获取签名前的报文
                int insertIndex = xml.LastIndexOf("</" + rootNodeName + ">", StringComparison.Ordinal);
                // Same splice as the card signer: the Signature goes before the last closing tag
                // of the root, and any text after that tag is dropped.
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
        /// Like the card signer's CreateSignedInfoXml, with SHA-1 fixed as the digest method; the
        /// signature method keeps the SM2-SM3 default.
        /// </summary>
        public static string CreateSignedInfoXml(string digestValue)
        {
            //创建签名XML节点
            // The device's digest is SHA-1, so SignedInfo names it.
            var signedInfo = new SignedInfo(DigestMethod.Sha1, null) { Reference = { DigestValue = digestValue } };
            //去除类型/命名空间/标准xml版本
            var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
            ns.Add("ds", "http://www.w3.org/2000/09/xmldsig#");
            ns.Add("ceb", "http://www.chinaport.gov.cn/ceb");
            ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            string signedInfoStr = SerializeUtils.SerializerToSignatureCert(signedInfo, ns, true).Replace("\t", "");
            return XmlDsigExcC14NTransformUtils.XmlC14NTransform(signedInfoStr);
        }
    }
}
