/*
 * Signs an XML document with SM2 on the secure card and returns the signed document as UTF-8 bytes
 * in a Result. Sm2Sign runs the steps in order: parse, drop any earlier Signature, collect the
 * root's prefixed namespace declarations, digest the canonical document with SM3 inside
 * GetSignInfo, sign the canonical SignedInfo in GetSignatureNode, and append a hand-built
 * ds:Signature as the root's last child. Failures from card calls come back as code -1 with the
 * card's message, which Sm2Sign returns unchanged. XML parse errors are not caught and reach the
 * caller as exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace BrideRo.SecureAPI.Core
{
    /// <summary>
    /// Step outcome: code 0 means success and -1 failure. msg holds either the error text or the
    /// XML text a helper produced, and data is filled only in Sm2Sign's final result.
    /// </summary>
    public class Result
    {
        public int code = -1;
        public string msg = "";
        public byte[] data = null;
        public Result(int code, string msg, byte[] data)
        {
            this.code = code;
            this.msg = msg;
            this.data = data;
        }
    }

    public class Sm2Utils
    {
        /// <summary>
        /// sm2签名
        /// </summary>
        /// <param name="indata">原文,utf-8</param>
        /// <returns>签名后的xml</returns>
        public static Result Sm2Sign(byte[] indata)
        {
            string xml = Encoding.UTF8.GetString(indata);

            XmlDocument doc = new XmlDocument();

            // 保留空白
            doc.PreserveWhitespace = false;
            doc.XmlResolver = null;

            doc.LoadXml(xml);

            // Dropping an earlier signature first makes the digest cover the document as a
            // verifier sees it after the enveloped-signature transform, and leaves only the new
            // Signature.
            DeleteExistSignNode(doc);

            // Namespace prefixes are read from the root's start tag, so the SignedInfo written by
            // hand declares the namespaces in scope where the Signature is appended.
            var nameSpacePrefix = GetNameSpacePrefix(doc.DocumentElement.CloneNode(false).OuterXml);
            //获取签名信息str
            string signedInfo = "";
            Result result = GetSignInfo(doc, nameSpacePrefix);
            if (result.code != 0)
            {
                return result;
            }

            signedInfo = result.msg;

            //获取签名节点
            ResultValue certNo = SecureCardUtils.SpcGetCertNo();
            ResultValue cert = SecureCardUtils.SpcGetSignCert();
            if (!certNo.IsSuccess || !cert.IsSuccess)
            {
                // Reports the first failure: if the number lookup failed, its message is used,
                // otherwise the certificate's.
                return new Result(-1, certNo.IsSuccess ? cert.Message : certNo.Message, null);
            }
            result = GetSignatureNode(doc, signedInfo, certNo.Message, cert.Message);
            if (result.code != 0)
            {
                return result;
            }

            string msg = result.msg;

            return new Result(0, "Sm2Sign OK", Encoding.UTF8.GetBytes(msg));
        }



        /// <summary>
        /// xml签名之前，删除已有的signature节点
        /// </summary>
        /// <param name="doc"></param>
        private static void DeleteExistSignNode(XmlDocument doc)
        {
            // GetElementsByTagName matches the qualified name, so the prefixed and unprefixed
            // forms are looked up separately. Only the first match of each is removed, and it is
            // removed from doc.LastChild, which is the root element when nothing follows it.
            XmlNodeList list = doc.GetElementsByTagName("ds:Signature");
            if (list.Count > 0)
            {
                doc.LastChild.RemoveChild(list[0]);
            }

            list = doc.GetElementsByTagName("Signature");
            if (list.Count > 0)
            {
                doc.LastChild.RemoveChild(list[0]);
            }
        }

        /// <summary>
        /// 根据原始xml获取命名空间前缀
        /// </summary>
        /// <param name="orixml">原始xml</param>
        /// <returns></returns>
        private static string GetNameSpacePrefix(string orixml)
        {
            if (string.IsNullOrEmpty(orixml))
            {
                return null;
            }

            // Example: a root start tag <p:Msg a="1" xmlns:p="urn:a" xmlns:ds="urn:b"> splits into
            // the text before the first declaration, p="urn:a" and ds="urn:b">. The ds piece is
            // skipped. For the p piece, '=' is at 1, the quote search starts at 3 and finds the
            // closing quote at 8, giving xmlns:p="urn:a" with a leading space.
            string[] arr = orixml.Split(new[] { "xmlns:" }, StringSplitOptions.RemoveEmptyEntries);

            if (arr.Length < 1)
            {
                return null;
            }

            string prefix = string.Empty;
            for (int i = 1; i < arr.Length; i++)
            {
                string str = arr[i];

                // 跳过 ds 命名空间
                if (str.Contains("ds=") || str.Contains("ds ="))
                {
                    continue;
                }

                // The search begins two characters after '=' to skip the opening quote and reach
                // the closing quote; the root's OuterXml writes each declaration as ="...".
                int index = arr[i].IndexOf("\"", arr[i].IndexOf("=", StringComparison.Ordinal) + 2, StringComparison.Ordinal);

                string declaration = @" " + @"xmlns:" + arr[i].Substring(0, index + 1);
                // A signed document repeats its declarations on SignedInfo: each is taken once.
                if (!prefix.Contains(declaration))
                {
                    prefix = prefix + declaration;
                }
            }

            // Empty when the root declares no prefix besides ds. A default namespace declaration
            // has no "xmlns:" text and is never collected.
            return prefix;
        }

        /// <summary>
        /// 获取签名后的信息信息，即signedInfo
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="prefix">命名空间</param>
        /// <returns></returns>
        private static Result GetSignInfo(XmlDocument doc, string prefix)
        {
            string signinfo;
            /****计算xml的签名摘要值****/
            XmlDsigC14NTransform tran = new XmlDsigC14NTransform();
            // Inclusive C14N 1.0 without comments over the whole document, with any old signature
            // already removed; this canonical text is what the SM3 digest covers.
            tran.LoadInput(doc);
            Type type = typeof(Stream);
            MemoryStream memStr = (MemoryStream)tran.GetOutput(type);
            StreamReader reader = new StreamReader(memStr);
            string input = reader.ReadToEnd();
            memStr.Dispose();
            reader.Dispose();

            Result ret = null;
            // The SM3 digest that the DigestMethod in SignedInfo names.
            ResultValue digest = SecureCardUtils.GetSM3Digest(input);
            if (!digest.IsSuccess)
            {
                return new Result(-1, digest.Message, null);
            }
            ret = GetSignedInfoStr(digest.Message, prefix);
            if (ret.code != 0)
            {
                return ret;
            }

            signinfo = ret.msg;

            // SignedInfo is parsed and canonicalized on its own. Because its start tag declares
            // the namespaces the root puts in scope, this standalone form carries the same
            // declarations SignedInfo has inside the signed document, and this text is what the
            // card signs.
            XmlDocument signedinfodoc = new XmlDocument();
            signedinfodoc.LoadXml(signinfo);
            XmlDsigC14NTransform trans = new XmlDsigC14NTransform();
            trans.LoadInput(signedinfodoc);
            memStr = (MemoryStream)trans.GetOutput(type);
            reader = new StreamReader(memStr);
            string signinput = reader.ReadToEnd();
            memStr.Dispose();
            reader.Dispose();

            return new Result(0, signinput, null);
        }

        /// <summary>
        /// 获取完整的签名节点
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="infoc14N"></param>
        /// <param name="certNo"></param>
        /// <param name="X509Data"></param>
        /// <returns></returns>
        private static Result GetSignatureNode(XmlDocument doc, string infoc14N, string certNo, string X509Data)
        {
            string signedvalue = "";

            //计算签名值
            ResultValue signed = SecureCardUtils.SpcSignData(infoc14N);
            if (!signed.IsSuccess)
            {
                return new Result(-1, signed.Message, null);
            }
            signedvalue = signed.Message;

            string signatureText = "";
            Result ret = null;

            // The canonical SignedInfo text that was signed is embedded verbatim, so the element a
            // verifier canonicalizes begins from the very text behind SignatureValue.
            ret = GetSignatureStr(infoc14N, signedvalue, certNo, X509Data);
            if (ret.code != 0)
            {
                return ret;
            }

            signatureText = ret.msg;

            // Parsed in its own document and brought over with ImportNode, because a node owned by
            // another XmlDocument cannot be appended directly.
            XmlDocument signdoc = new XmlDocument();
            signdoc.LoadXml(signatureText);
            // If either document lacks a root element, nothing is appended and the document text
            // is returned with code 0.
            if (doc.DocumentElement != null)
                if (signdoc.DocumentElement != null)
                    doc.DocumentElement.AppendChild(doc.ImportNode(signdoc.DocumentElement, true));

            return new Result(0, doc.InnerXml, null);
        }

        /// <summary>
        /// 获取SignInfo字符串
        /// </summary>
        /// <param name="digestvalue"></param>
        /// <returns></returns>
        private static Result GetSignedInfoStr(string digestvalue, string prefix)
        {
            StringBuilder signedinfo = new StringBuilder();
            // The prefix string lands inside the start tag: a prefix of xmlns:p="urn:a" ends the
            // tag with ... xmlns:ds="..." xmlns:p="urn:a">. A null prefix concatenates as nothing.
            signedinfo.AppendLine("<ds:SignedInfo xmlns=\"http://www.chinaport.gov.cn/ceb\" xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\"" + prefix + ">");
            signedinfo.AppendLine("<ds:CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\"/>");
            signedinfo.AppendLine("<ds:SignatureMethod Algorithm=\"http://www.chinaport.gov.cn/2022/04/xmldsig#sm2-sm3\"/>");
            // An empty URI refers to the whole enclosing document, and the enveloped-signature
            // transform leaves out the Signature that holds this reference.
            signedinfo.AppendLine("<ds:Reference URI=\"\">");
            signedinfo.AppendLine("<ds:Transforms>");
            signedinfo.AppendLine("<ds:Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"/>");
            signedinfo.AppendLine("</ds:Transforms>");
            signedinfo.AppendLine("<ds:DigestMethod Algorithm=\"http://www.chinaport.gov.cn/2022/04/xmldsig#sm3\"/>");
            signedinfo.Append("<ds:DigestValue>");
            signedinfo.Append(digestvalue);
            signedinfo.AppendLine("</ds:DigestValue></ds:Reference></ds:SignedInfo>");

            return new Result(0, signedinfo.ToString(), null);
        }

        /// <summary>
        /// 获取Signature字符串
        /// </summary>
        /// <param name="signinfo"></param>
        /// <param name="signedvalue"></param>
        /// <param name="certNo"></param>
        /// <param name="X509Data"></param>
        /// <returns></returns>
        private static Result GetSignatureStr(string signinfo, string signedvalue, string certNo, string X509Data)
        {
            StringBuilder signature = new StringBuilder();
            signature.AppendLine("<ds:Signature xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\">");
            signature.AppendLine(signinfo);
            signature.Append("<ds:SignatureValue>");
            signature.Append(signedvalue);
            signature.AppendLine("</ds:SignatureValue>");
            signature.AppendLine("<ds:KeyInfo>");
            signature.Append("<ds:KeyName>");
            signature.Append(certNo);
            signature.AppendLine("</ds:KeyName>");
            signature.Append("<ds:X509Data>");
            signature.Append("<ds:X509Certificate>");
            signature.Append(X509Data);
            signature.Append("</ds:X509Certificate>");
            signature.Append("</ds:X509Data>");
            signature.AppendLine("</ds:KeyInfo>");
            signature.AppendLine("</ds:Signature>");

            return new Result(0, signature.ToString(), null);
        }
    }
}
