/*
 * Converts objects to and from XML text with XmlSerializer, building a serializer from the model's
 * runtime type or from a given type. Serialize keeps the XML declaration and default namespaces.
 * SerializeWithoutXmlNamespaces writes through an XmlWriter configured by two shared static
 * fields, then decodes the bytes as UTF-8. The deserializers read from a string reader.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Common.Communication.TwoWayCommunication.Helpers
{
    public class Serializer
    {
        public static string Serialize(object model)
        {
            var xmlSerializer = new XmlSerializer(model.GetType());
            var coded = string.Empty;

            using (var writer = new StringWriter())
            {
                xmlSerializer.Serialize(writer, model);
                coded = writer.ToString();
            }

            return coded;
        }

        public static string SerializeWithoutXmlNamespaces(object model)
        {
            // A null model yields null, whereas Serialize calls GetType on its argument and so
            // cannot accept null.
            if (model == null)
            {
                return null;
            }

            using (var ms = new MemoryStream())
            using (var w = XmlWriter.Create(ms, writerSettings))
            {
                var ser = new XmlSerializer(model.GetType());
                ser.Serialize(w, model, namespaces);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// These settings drop the XML declaration and indent the output.
        /// </summary>
        private static readonly XmlWriterSettings writerSettings = new XmlWriterSettings
        {
            OmitXmlDeclaration = true,
            Indent = true
        };

        /// <summary>
        /// A single empty prefix-to-namespace pair stops the serializer from adding the default xsi
        /// and xsd declarations to the root element.
        /// </summary>
        private static readonly XmlSerializerNamespaces namespaces =
            new XmlSerializerNamespaces(new[] { new XmlQualifiedName("", "") });

        public static object Deserialize(string xml, Type modelType)
        {
            var deserializedObject = default(object);
            var xmlSerializer = new XmlSerializer(modelType);

            using (var reader = new StringReader(xml))
            {
                deserializedObject = xmlSerializer.Deserialize(reader);
            }
            return deserializedObject;
        }
        public static T Deserialize<T>(string xml)
        {
            var deserializedObject = default(object);
            var xmlSerializer = new XmlSerializer(typeof(T));

            using (var reader = new StringReader(xml))
            {
                deserializedObject = xmlSerializer.Deserialize(reader);
            }
            // A null result fails the type check and comes back as default(T) rather than raising
            // a cast exception.
            return (deserializedObject is T) ? (T)deserializedObject : default(T);
        }
    }
}
