/*
 * Produces an enveloped XML signature over a UTF-8 XML document and returns the signed document as
 * UTF-8 bytes, following the same flow as the RSA signer but through swxaapi.HashDigestSM3 and
 * swxaapi.SignSM3WithSM2. Sm2Sign removes any earlier Signature element, canonicalizes the
 * document, hashes it, and builds a SignedInfo holding the Base64 digest, a fixed default
 * namespace and the root's prefixed declarations. That SignedInfo is canonicalized again and
 * signed. The signature text is wrapped with the certificate serial number and body into a
 * Signature element appended to the root. A Result code other than 0 from any step is returned at
 * once.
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
    /// Keeps no per-document state, only the swxaapi reference given to the constructor, so one
    /// instance can serve many calls.
    /// </summary>
    public class SignSm2
    {
        /// <summary>
        /// Used for the SM3 digest and the SM2 signature; a null here fails only when GetSignInfo
        /// first hashes.
        /// </summary>
        private TORVOVIO swxaapi = null;
        public SignSm2(TORVOVIO swxaapi)
        {
            this.swxaapi = swxaapi;
        }
        #region Pub
        /// <summary>
        /// Sm2签名
        /// </summary>
        /// <param name="indata">需要签名的数据</param>
        /// <param name="Base64Cert">Base64格式的签名证书</param>
        /// <param name="keyIndex">证书对称密钥库中的序号，请传0</param>
        /// <returns></returns>
        public Result Sm2Sign(byte[] indata, string Base64Cert, int keyIndex)
        {
            string outdata = "";
            // Malformed or non-UTF-8 XML makes LoadXml throw rather than produce a failure Result.
            string str = Encoding.UTF8.GetString(indata);
            XmlDocument doc = new XmlDocument { PreserveWhitespace = false };
            doc.LoadXml(str);
            // The digest must be computed over the document with no Signature in it, so removal
            // precedes canonicalization.
            DeleteExistSignNode(doc);

            // Parsed from the root's start tag only, the declarations in scope where the Signature
            // is appended.
            string nsPrefix = GetNameSpacePrefix(doc.DocumentElement.CloneNode(false).OuterXml);
            string chinaportSignedInfoC14Nxmlstr = "";
            // On success msg holds the canonical SignedInfo that is signed next.
            Result rt = GetSignInfo(doc, nsPrefix);
            if (rt.code != 0)
            {
                return rt;
            }
            chinaportSignedInfoC14Nxmlstr = rt.msg;

            // The DER export is re-encoded to Base64 for X509Certificate, and the hex serial
            // string becomes KeyName.
            X509Certificate x509Certificate = new X509Certificate(Convert.FromBase64String(Base64Cert));
            string x509Data = Convert.ToBase64String(x509Certificate.Export(X509ContentType.Cert));
            string x509CertSN = x509Certificate.GetSerialNumberString();

            rt = GetSignatureNode(doc, chinaportSignedInfoC14Nxmlstr, x509CertSN, x509Data, keyIndex);
            if (rt.code != 0)
            {
                return rt;
            }
            outdata = rt.msg;

            // The signed document is in data; msg is a fixed confirmation.
            return new Result(0, "Sm2Sign OK", Encoding.UTF8.GetBytes(outdata));
        }
        #endregion
        #region Prv -加载签名文件 插入空的签名节点
        /// <summary>
        /// 先删除一次已存在的签名节点
        /// </summary>
        /// <param name="doc"></param>
        private static void DeleteExistSignNode(XmlDocument doc)
        {
            // Each tag name is looked up by qualified name and only its first match is removed
            // from doc.LastChild.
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
            // Splitting on "xmlns:" puts each prefixed declaration at the start of a piece; piece
            // 0 is the element name and earlier attributes.
            string[] arrstring = orixml.Split(new string[] { "xmlns:" }, StringSplitOptions.RemoveEmptyEntries);
            if (arrstring.Length < 1)
            {
                return null;
            }
            var result = string.Empty;
            for (int i = 1; i < arrstring.Length; i++)
            {
                var item = arrstring[i];
                // ds is skipped because the SignedInfo start tag already declares it.
                if (item.Contains("ds=") || item.Contains("ds ="))
                {
                    continue;
                }
                // Adding 2 to the '=' position skips the opening quote. For xmlns:p="v" the piece
                // is p="v", the closing quote is at 4, and the declaration is " xmlns:p=\"v\"".
                // Spaces around '=' would break this offset.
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
            // Canonicalizes the full document without comments; the MemoryStream cast depends on
            // what GetOutput returns for Stream.
            MemoryStream ms = (MemoryStream)signtransform.GetOutput(typeof(Stream));
            StreamReader sr = new StreamReader(ms);
            string sXMLPackageC14N = sr.ReadToEnd();
            ms.Dispose();
            sr.Dispose();
            //计算hash
            byte[] hashValue = null;
            // The canonical text is hashed as UTF-8 bytes and the digest bytes arrive in data.
            Result rt = swxaapi.HashDigestSM3(Encoding.UTF8.GetBytes(sXMLPackageC14N));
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
            // SignedInfo is canonicalized standalone, and that exact text is both signed and
            // placed in the Signature, so the two cannot differ.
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
            Result rt = swxaapi.SignSM3WithSM2(Encoding.UTF8.GetBytes(infoc14N), Encoding.UTF8.GetBytes(infoc14N).Length, keyindex);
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
            // Importing into doc is needed because nodes from xmlCopyDocument cannot be appended
            // across documents; with either root missing the signature is silently not appended.
            xmlCopyDocument.LoadXml(outputdata);
            if (doc.DocumentElement != null)
                if (xmlCopyDocument.DocumentElement != null)
                    doc.DocumentElement.AppendChild(doc.ImportNode(xmlCopyDocument.DocumentElement, true));
            // InnerXml returns the whole document, including any XML declaration, as the signed
            // output.
            return new Result(0, doc.InnerXml, null);
        }
        /// <summary>
        /// signinfo is inserted verbatim and must be the canonical SignedInfo that was signed.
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
        private Result GetSignedInfoStrWithComments(string digestvalue, string prefix)
        {
            // Uses a fixed set of namespace declarations, ignores prefix, and declares
            // canonicalization with comments, which differs from what GetSignInfo computes.
            string head = "<ds:SignedInfo xmlns=\"http://www.chinaport.gov.cn/ceb\" xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
            "<ds:CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments\"></ds:CanonicalizationMethod>" +
            "<ds:SignatureMethod Algorithm=\"http://www.chinaport.gov.cn/2022/04/xmldsig#sm2-sm3\"></ds:SignatureMethod>" +
            "<ds:Reference URI=\"\">" +
            "<ds:Transforms>" +
            "<ds:Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"></ds:Transform>" +
            "</ds:Transforms>" +
            "<ds:DigestMethod Algorithm=\"http://www.chinaport.gov.cn/2022/04/xmldsig#sm3\"></ds:DigestMethod>" +
            "<ds:DigestValue>";
            string tail = "</ds:DigestValue></ds:Reference></ds:SignedInfo>";
            return new Result(0, head + digestvalue + tail, null);
        }
        private Result GetSignedInfoStr(string digestvalue, string prefix)
        {
            StringBuilder sb = new StringBuilder();
            // GetNameSpacePrefix never returns the unprefixed xmlns attribute, so the fixed
            // default declaration here cannot be repeated; prefix must be empty, null or start
            // with a space.
            sb.AppendLine("<ds:SignedInfo xmlns=\"http://www.chinaport.gov.cn/ceb\" xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\"" + prefix + ">"); //信封转换规范
            sb.AppendLine("<ds:CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\"/>");//规范化方式
            sb.AppendLine("<ds:SignatureMethod Algorithm=\"http://www.chinaport.gov.cn/2022/04/xmldsig#sm2-sm3\"/>");//签名方式 SM2-SM3算法
            sb.AppendLine("<ds:Reference URI=\"\">");
            sb.AppendLine("<ds:Transforms>");
            sb.AppendLine("<ds:Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"/>");
            sb.AppendLine("</ds:Transforms>");
            sb.AppendLine("<ds:DigestMethod Algorithm=\"http://www.chinaport.gov.cn/2022/04/xmldsig#sm3\"/>");
            sb.Append("<ds:DigestValue>");
            sb.Append(digestvalue);
            sb.AppendLine("</ds:DigestValue></ds:Reference></ds:SignedInfo>");
            return new Result(0, sb.ToString(), null);
        }
        #endregion
        /// <summary>
        /// Prints a fixed console line and opens a modal message box that blocks until dismissed;
        /// signing does not use it.
        /// </summary>
        public void ShowMessage(string text)
        {
            Console.WriteLine("你调用了动态链接库！");
            MessageBox.Show(text, "消息提示");
        }

    }
}
