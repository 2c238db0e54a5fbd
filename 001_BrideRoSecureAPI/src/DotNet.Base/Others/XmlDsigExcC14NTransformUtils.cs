using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace DotNet.Base.Others
{
    /// <summary>
    /// Canonicalizes XML text with the inclusive c14n that the SignedInfo's CanonicalizationMethod
    /// names, so namespace declarations in scope (ceb, xsi) are kept.
    /// </summary>
    public class XmlDsigExcC14NTransformUtils
    {
        public static string XmlC14NTransform(string xml)
        {
            var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            doc.LoadXml(xml);
            var transform = new XmlDsigC14NTransform();
            transform.LoadInput(doc);
            using (var reader = new StreamReader((Stream)transform.GetOutput(typeof(Stream))))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
