/*
 * Holds the values of one signature and turns them into a canonical ds:Signature string. Callers
 * pass the digest, signature value, key name, certificate and optional method names to the
 * constructor, then call CreateSignatureXml. That method builds Signature, SignedInfo and KeyInfo
 * from the SignatureCert types, serializes them with the ds prefix and canonicalizes the text.
 * With the parameterless constructor every field stays null.
 */
using System;
using DotNet.Base;
using DotNet.Base.Others;
using BrideRo.SecureAPI.SignatureCert;

namespace BrideRo.SecureAPI.W3C
{
    public class SignatureXMLByW3C
    {

        private string _digestValue;
        private string _signatureValue;
        private string _keyName;
        private string _x509Certificate;
        private string _digestMethod;
        private string _signatureMethod;

        public SignatureXMLByW3C()
        {
        }

        /// <summary>
        /// The digest and signature methods name those of SignedInfo; null keeps the SM3 and
        /// SM2-SM3 defaults.
        /// </summary>
        public SignatureXMLByW3C(string digestValue, string signatureValue, string keyName, string x509Certificate, string digestMethod = null, string signatureMethod = null)
        {
            _digestValue = digestValue;
            _signatureValue = signatureValue;
            _keyName = keyName;
            _x509Certificate = x509Certificate;
            _digestMethod = digestMethod;
            _signatureMethod = signatureMethod;
        }

        public string CreateSignatureXml()
        {
            //创建xml文档对象
            var signature = new Signature
                                { SignedInfo = new SignedInfo() };
            //创建signedInfo节点
            var signedInfo = new SignedInfo(_digestMethod, _signatureMethod)
                                 { Reference = { DigestValue = _digestValue } };
            // This SignedInfo replaces the default one set just above, so the chosen method names
            // and digest value are what get serialized.
            signature.SignedInfo = signedInfo;
            signature.SignatureValue = _signatureValue;
            KeyInfo keyInfo;
            // A null or empty certificate sets X509Data to null, so the serializer writes no
            // X509Data element; otherwise the certificate fills the X509Data that the KeyInfo
            // constructor created.
            if (string.IsNullOrEmpty(_x509Certificate))
            {
                keyInfo = new KeyInfo
                                       {
                                           KeyName = _keyName,
                                           X509Data = null
                                       };
            }
            else
            {
                keyInfo = new KeyInfo
                                       {
                                           KeyName = _keyName,
                                           X509Data = { X509Certificate = _x509Certificate }
                                       };
            }

            signature.KeyInfo = keyInfo;
            #region 序列化対象
            //去除类型/命名空间/标准xml版本
            var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
            ns.Add("ds", "http://www.w3.org/2000/09/xmldsig#");
            // Tabs are stripped from the serializer output before canonicalization.
            string signedXml = SerializeUtils.SerializerToSignatureCert(signature,ns, true).Replace("\t", "");
            #endregion
            return XmlDsigExcC14NTransformUtils.XmlC14NTransform(signedXml);
        }
    }
}
