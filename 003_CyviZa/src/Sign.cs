/*
 * Produces an enveloped XML signature over a UTF-8 XML document and returns the signed document as
 * UTF-8 bytes. Rsa1024Sign removes any earlier Signature element and canonicalizes the whole
 * document. It hashes that through swxaapi.HashDigest and wraps the Base64 digest in a SignedInfo
 * string that also carries the root's prefixed namespace declarations. That SignedInfo is
 * canonicalized again and signed through swxaapi.SignSha1WithRSA1024, and the result is placed in
 * a Signature element with the certificate's serial number and body, appended as the root's last
 * child. Every step reports through a Result whose code 0 means success, and any other code is
 * handed back to the caller unchanged.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

namespace CyviZa
{
    /// <summary>
    /// The only state is swxaapi; each call builds its own XmlDocument, so one instance can sign
    /// many documents in turn.
    /// </summary>
    public class Sign
    {
        /// <summary>
        /// Set once by the constructor and used by both hashing and signing; a null argument shows
        /// up only as a NullReferenceException on the first hash call.
        /// </summary>
        private TORVOVIO swxaapi = null;
        public Sign(TORVOVIO swxaapi)
        {
            this.swxaapi = swxaapi;
        }
        #region Pub
        /// <summary>
        /// Rsa1024签名
        /// </summary>
        /// <param name="indata">需要签名的数据</param>
        /// <param name="Base64Cert">Base64格式的签名证书</param>
        /// <param name="keyIndex">证书对称密钥库中的序号，请传16</param>
        /// <returns></returns>
        public Result Rsa1024Sign(byte[] indata, string Base64Cert, int keyIndex)
        {
            string outdata = "";
            // Input must be UTF-8 XML text; LoadXml throws on malformed XML instead of returning a
            // failure Result.
            string str = Encoding.UTF8.GetString(indata);
            XmlDocument doc = new XmlDocument { PreserveWhitespace = false };
            doc.LoadXml(str);
            // The old signature must go before hashing, because the digest has to cover the
            // document without any Signature, as the enveloped-signature transform reproduces on
            // the verifying side.
            DeleteExistSignNode(doc);

            // Taken from the root's start tag only: the Signature becomes the root's child, where a
            // verifier sees just the root's declarations in scope.
            string nsPrefix = GetNameSpacePrefix(doc.DocumentElement.CloneNode(false).OuterXml);
            string chinaportSignedInfoC14Nxmlstr = "";
            // GetSignInfo returns the canonical SignedInfo text in msg, not in data.
            Result rt = GetSignInfo(doc, nsPrefix);
            if (rt.code != 0)
            {
                return rt;
            }
            chinaportSignedInfoC14Nxmlstr = rt.msg;

            // The certificate is re-exported in DER form instead of reusing Base64Cert, and
            // GetSerialNumberString gives the serial as a hex string, used as KeyName.
            X509Certificate x509Certificate = new X509Certificate(Convert.FromBase64String(Base64Cert));
            string x509Data = Convert.ToBase64String(x509Certificate.Export(X509ContentType.Cert));
            string x509CertSN = x509Certificate.GetSerialNumberString();

            rt = GetSignatureNode(doc, chinaportSignedInfoC14Nxmlstr, x509CertSN, x509Data, keyIndex);
            if (rt.code != 0)
            {
                return rt;
            }
            outdata = rt.msg;

            // The message is fixed; callers read the signed XML from data.
            return new Result(0, "Rsa1024Sign OK", Encoding.UTF8.GetBytes(outdata));
        }
        #endregion
        #region Prv -加载签名文件 插入空的签名节点
        /// <summary>
        /// 先删除一次已存在的签名节点
        /// </summary>
        /// <param name="doc"></param>
        private static void DeleteExistSignNode(XmlDocument doc)
        {
            // Matching is by qualified name, so a ds-prefixed and an unprefixed Signature are
            // looked up separately; only the first of each is removed, as a child of
            // doc.LastChild.
            XmlNodeList nodeList = doc.GetElementsByTagName("ds:Signature");
            if (nodeList.Count > 0) //存在则先删除
            {
                doc.LastChild.RemoveChild(nodeList[0]);
            }
            nodeList = doc.GetElementsByTagName("Signature");
            if (nodeList.Count > 0) //存在则先删除
            {
                doc.LastChild.RemoveChild(nodeList[0]);
            }
        }
        /// <summary>
        /// 获取并进一步处理xml 的xmlns串
        /// </summary>
        /// <param name="orixml"></param>
        /// <returns></returns>
        private static string GetNameSpacePrefix(string orixml)
        {
            if (string.IsNullOrEmpty(orixml))
            {
                return null;
            }
            // For a start tag <a xmlns:p="v" xmlns:ds="w">, the split gives "<a ", "p=\"v\" " and
            // "ds=\"w\">", and the result is " xmlns:p=\"v\"". A tag with no prefixed declaration
            // gives one piece and an empty result.
            string[] arrstring = orixml.Split(new string[] { "xmlns:" }, StringSplitOptions.RemoveEmptyEntries);
            if (arrstring.Length < 1)
            {
                return null;
            }
            var result = string.Empty;
            // Index 0 is the element name and any attributes before the first declaration, so it
            // is skipped.
            for (int i = 1; i < arrstring.Length; i++)
            {
                var item = arrstring[i];
                // The ds prefix is left out because GetSignedInfoStr writes its own ds
                // declaration.
                if (item.Contains("ds=") || item.Contains("ds ="))
                {
                    continue;
                }
                // The search starts two characters past '=' to step over the opening quote: for
                // p="v" the '=' is at 1, the search starts at 3 and finds the closing quote at 4.
                // This assumes no spaces around '='.
                var closingQuote = item.IndexOf("\"", item.IndexOf("=", StringComparison.Ordinal) + 2, StringComparison.Ordinal);
                var declaration = " xmlns:" + item.Substring(0, closingQuote + 1);
                // A signed document repeats its declarations on SignedInfo: each is taken once.
                if (!result.Contains(declaration))
                {
                    result = result + declaration;
                }
            }
            return result;
        }
        #endregion
        #region Prv -构造Signature会用到的内部的节点
        private Result GetSignInfo(XmlDocument doc, string prefix)
        {
            //规范化xml
            XmlDsigC14NTransform signtransform = new XmlDsigC14NTransform();
            signtransform.LoadInput(doc);
            // The whole document is canonicalized without comments; the cast relies on GetOutput
            // returning a MemoryStream for a Stream request.
            MemoryStream ms = (MemoryStream)signtransform.GetOutput(typeof(Stream));
            StreamReader sr = new StreamReader(ms);
            string sXMLPackageC14N = sr.ReadToEnd();
            ms.Dispose();
            sr.Dispose();
            //计算hash
            byte[] hashValue = null;
            // The canonical text is hashed as UTF-8; the hash bytes come back in data and are
            // Base64-encoded into DigestValue.
            Result rt = swxaapi.HashDigest(Encoding.UTF8.GetBytes(sXMLPackageC14N));
            if (rt.code != 0)
            {
                return rt;
            }
            hashValue = rt.data;
            //base64
            rt = GetSignedInfoStr(Convert.ToBase64String(hashValue), prefix);
            if (rt.code != 0)
            {
                return rt;
            }
            string outdata = rt.msg;
            //把签名信息也规范化
            XmlDocument doc2 = new XmlDocument();
            // The built SignedInfo is reparsed and canonicalized on its own, and this canonical
            // text, not the built string, is both signed and embedded, so the signed bytes and the
            // embedded SignedInfo match.
            doc2.LoadXml(outdata);
            XmlDsigC14NTransform signtransform2 = new XmlDsigC14NTransform();
            signtransform2.LoadInput(doc2);
            ms = (MemoryStream)signtransform2.GetOutput(typeof(Stream));
            sr = new StreamReader(ms);
            string chinaPortSignedInfoC14N = sr.ReadToEnd();
            ms.Dispose();
            sr.Dispose();
            return new Result(0, chinaPortSignedInfoC14N, null);
        }
        private Result GetSignatureNode(XmlDocument doc, string infoc14N, string certNo, string X509Data, int keyindex)
        {
            string signvalue = "";
            //对规范化后的signedinfo签名
            Result rt = swxaapi.SignSha1WithRSA1024(Encoding.UTF8.GetBytes(infoc14N), Encoding.UTF8.GetBytes(infoc14N).Length, keyindex);
            if (rt.code != 0)
            {
                return rt;
            }
            signvalue = rt.msg;
            string outputdata = "";
            rt = GetSignatureStr(infoc14N, signvalue, certNo, X509Data);
            if (rt.code != 0)
            {
                return rt;
            }
            outputdata = rt.msg;

            XmlDocument xmlCopyDocument = new XmlDocument();
            // The Signature is parsed in a separate document and imported, since a node owned by
            // another XmlDocument cannot be appended directly; if either root is missing nothing
            // is appended and code 0 is still returned.
            xmlCopyDocument.LoadXml(outputdata);
            if (doc.DocumentElement != null)
                if (xmlCopyDocument.DocumentElement != null)
                    doc.DocumentElement.AppendChild(doc.ImportNode(xmlCopyDocument.DocumentElement, true));
            return new Result(0, doc.InnerXml, null);
        }
        /// <summary>
        /// Inserts signinfo verbatim, so it must already be the canonical text that was signed.
        /// </summary>
        private Result GetSignatureStr(string signinfo, string signedvalue, string certNo, string X509Data)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<ds:Signature xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\">");
            sb.AppendLine(signinfo);
            sb.Append("<ds:SignatureValue>");
            sb.Append(signedvalue);
            sb.AppendLine("</ds:SignatureValue>");
            sb.AppendLine("<ds:KeyInfo>");
            sb.Append("<ds:KeyName>");
            sb.Append(certNo);
            sb.AppendLine("</ds:KeyName>");
            sb.Append("<ds:X509Data>");
            sb.Append("<ds:X509Certificate>");
            sb.Append(X509Data);
            sb.Append("</ds:X509Certificate>");
            sb.Append("</ds:X509Data>");
            sb.AppendLine("</ds:KeyInfo>");
            sb.AppendLine("</ds:Signature>");
            return new Result(0, sb.ToString(), null);
        }

        /// <summary>
        /// prefix is spliced into the start tag as extra attributes, so it must be empty or begin
        /// with a space, as GetNameSpacePrefix produces; a null prefix concatenates as empty. The
        /// declared algorithm identifiers must agree with what HashDigest and SignSha1WithRSA1024
        /// compute.
        /// </summary>
        private Result GetSignedInfoStr(string digestvalue, string prefix)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<ds:SignedInfo xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\"" + prefix + ">"); //信封转换规范
            sb.AppendLine("<ds:CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\"/>");//规范化方式
            sb.AppendLine("<ds:SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\"/>");//签名方式 RSA-SHA1算法
            sb.AppendLine("<ds:Reference URI=\"\">");
            sb.AppendLine("<ds:Transforms>");
            sb.AppendLine("<ds:Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"/>");
            sb.AppendLine("</ds:Transforms>");
            sb.AppendLine("<ds:DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/>");
            sb.Append("<ds:DigestValue>");
            sb.Append(digestvalue);
            sb.AppendLine("</ds:DigestValue></ds:Reference></ds:SignedInfo>");
            return new Result(0, sb.ToString(), null);
        }
        #endregion
        /// <summary>
        /// Writes a fixed console line and shows text in a modal Windows Forms message box, which
        /// blocks until closed; it takes no part in signing.
        /// </summary>
        public void ShowMessage(string text)
        {
            Console.WriteLine("你调用了动态链接库！");
            MessageBox.Show(text, "消息提示");
        }

    }
}
