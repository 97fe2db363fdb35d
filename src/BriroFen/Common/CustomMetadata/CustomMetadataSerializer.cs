using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Common.Logging;

namespace BriroFen.Common.CustomMetadata
{
    /// <summary>
    /// Serializes and deserializes metadata of type <see cref="T"/> (for ONVIF metadata).
    /// </summary>
    public static class CustomMetadataSerializer
    {
        /// <summary>
        /// Serializes <paramref name="toSerialize"/> into an ONVIF-conform XML-string
        /// which can be queued to the recording server (@see <see cref="ICustomMetadataChannel.QueueMetadata"/>).
        /// </summary>
        /// <typeparam name="T">Type of the object to serialize</typeparam>
        /// <param name="toSerialize">The instance of type T which should be serialized to a string</param>
        public static string Serialize<T>(T toSerialize) where T : new()
        {
            // Any failure is logged and turned into a null return, not an exception. Callers must
            // check for null.
            try
            {
                var wrapper = new CustomMetadataStream<T>(toSerialize);
                var serializer = new XmlSerializer(typeof(CustomMetadataStream<T>));
                // Utf8StringWriter makes the XML declaration read utf-8 instead of utf-16. The
                // result is still an ordinary .NET string.
                using (var writer = new Utf8StringWriter())
                {
                    // Binds the ONVIF namespace to the "tt" prefix, so the wrapper elements come
                    // out as tt:MetadataStream, tt:VideoAnalytics and tt:Extension.
                    serializer.Serialize(writer, wrapper, SerializerNamespaces);
                    return writer.ToString();
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Error serializing");
            }

            return null;
        }

        /// <summary>
        /// Deserializes the ONVIF-conform XML-string<paramref name="content"/> to an object of type <see cref="T"/>.
        /// </summary>
        /// <typeparam name="T">Type of the object to deserialize</typeparam>
        /// <param name="content">ONVIF-conform XML-string representation of an object of type <see cref="T"/></param>
        public static T Deserialize<T>(string content) where T : new()
        {
            // Unlike Serialize, this method logs failures and then rethrows them.
            T result = default;

            try
            {
                var xmlSerializer = new XmlSerializer(typeof(CustomMetadataStream<T>));
                using (var reader = new StringReader(content))
                {
                    // The input must nest MetadataStream, VideoAnalytics and Extension. If
                    // VideoAnalytics or Extension is missing, a NullReferenceException is thrown,
                    // logged and rethrown. Null content fails in the StringReader constructor.
                    result = ((CustomMetadataStream<T>)xmlSerializer.Deserialize(reader)).VideoAnalytics.Extension.Data;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Error deserializing");
                throw e;
            }

            return result;
        }

        /// <summary>
        /// Shared by every Serialize call. It fixes the prefix used for the ONVIF namespace.
        /// </summary>
        private static readonly XmlSerializerNamespaces SerializerNamespaces = new XmlSerializerNamespaces(new[] { new XmlQualifiedName("tt", NamespaceConstants.OnvifNamespace) });

        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
