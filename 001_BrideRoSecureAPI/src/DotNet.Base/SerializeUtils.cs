using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace DotNet.Base
{
    /// <summary>
    /// XML serialization of the signature blocks and of the DxpMsg envelope.
    /// </summary>
    public class SerializeUtils
    {
        /// <summary>
        /// Writes the object with exactly the given namespaces, indented with tabs; no XML
        /// declaration when omitXmlDeclaration is set.
        /// </summary>
        public static string SerializerToSignatureCert(object obj, XmlSerializerNamespaces ns, bool omitXmlDeclaration)
        {
            var settings = new XmlWriterSettings { OmitXmlDeclaration = omitXmlDeclaration, Indent = true, IndentChars = "\t", Encoding = new UTF8Encoding(false) };
            return Serialize(obj, ns, settings);
        }

        /// <summary>
        /// Writes the DxpMsg envelope with its XML declaration, the dxp namespace as default.
        /// </summary>
        public static string SerializerToXmlDxp(object obj)
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "http://www.chinaport.gov.cn/dxp");
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            return Serialize(obj, ns, settings);
        }

        private static string Serialize(object obj, XmlSerializerNamespaces ns, XmlWriterSettings settings)
        {
            using (var stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    new XmlSerializer(obj.GetType()).Serialize(writer, obj, ns);
                }
                return new UTF8Encoding(false).GetString(stream.ToArray());
            }
        }
    }
}
