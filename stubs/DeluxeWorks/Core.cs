// Stand-in for the DeluxeWorks library's Core namespace (not served): creates objects from
// "Type, Assembly" names and writes objects with the SOAP formatter.
namespace ChinaCustoms.Framework.DeluxeWorks.Library.Core
{
    using System;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Soap;
    using System.Text;

    /// <summary>
    /// Formatters that SerializationHelper writes with.
    /// </summary>
    public enum SerializationFormatterType
    {
        Soap
    }

    /// <summary>
    /// Creates objects from their type names.
    /// </summary>
    public static class TypeCreator
    {
        /// <summary>
        /// Creates an instance of the type named "Namespace.Type, Assembly" with its parameterless
        /// constructor; an unknown type throws TypeLoadException.
        /// </summary>
        public static object CreateInstance(string typeDescription)
        {
            Type type = Type.GetType(typeDescription.Trim(), true);
            return Activator.CreateInstance(type, true);
        }
    }

    /// <summary>
    /// Writes objects to text.
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>
        /// Writes a serializable object with the given formatter and returns the text (UTF-8).
        /// </summary>
        public static string SerializeObjectToString(object graph, SerializationFormatterType formatterType)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new SoapFormatter().Serialize(stream, graph);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
