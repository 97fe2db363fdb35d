/*
 * Converts objects to and from XML with XmlSerializer and JSON with Json.NET. Every method logs a
 * failure through EnvironmentManager under its own method name and then throws the exception
 * again, so callers still see it. The converter overloads take plain objects and accept them only
 * when each one is a Newtonsoft JsonConverter.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using VideoOS.Platform;

namespace BriroFen.Common.Helpers
{
    public static class Serializer
    {
        /// <summary>
        /// Serializes item with the serializer for T into an in-memory string, so T must be
        /// XML-serializable (public, with a parameterless constructor), or this throws after
        /// logging.
        /// </summary>
        public static string Serialize<T>(T item)
        {
            string text = null;
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(T));

                StringBuilder output = new StringBuilder();
                StringWriter writer = new StringWriter(output);
                ser.Serialize(writer, item);
                text = writer.GetStringBuilder().ToString();
            }
            catch (Exception e)
            {
                // Logged under the method name, then thrown on to the caller.
                EnvironmentManager.Instance.Log(true, "Serialize", e.ToString());
                throw e;
            }
            return text;
        }

        /// <summary>
        /// Serializes an object to a JSON formatted string
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string SerializeJson<T>(T item)
        {
            string text = null;
            try
            {
                // Uses Json.NET's default settings.
                text = JsonConvert.SerializeObject(item);
            }
            catch (Exception e)
            {
                EnvironmentManager.Instance.Log(true, "SerializeJson", e.ToString());
                throw e;
            }
            return text;
        }

        public static string SerializeJson<T>(T item, params object[] converters)
        {
            string text = null;
            try
            {
                // OfType drops anything that is not a JsonConverter, nulls included, so a count
                // mismatch means a bad entry: two converters where one is a string gives 1 against
                // 2 and an ArgumentException, which the catch below logs and throws on.
                var castedConverters = converters.OfType<JsonConverter>().ToArray();
                if(castedConverters.Length != converters.Length)
                    throw new ArgumentException("Converters must be of type Newtonsoft.Json.JsonConverter");
                text = JsonConvert.SerializeObject(item, castedConverters);
            }
            catch (Exception e)
            {
                EnvironmentManager.Instance.Log(true, "SerializeJson", e.ToString());
                throw e;
            }
            return text;
        }

        /// <summary>
        /// Reads XML written for type T back into a T; invalid XML or a root element that does not
        /// match T throws after logging.
        /// </summary>
        public static T Deserialize<T>(string content)
        {
            T item = default(T);
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(T));
                using (TextReader reader = new StringReader(content))
                {
                    item = (T)ser.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                EnvironmentManager.Instance.Log(true, "Deserialize", e.ToString());
                throw e;
            }
            return item;
        }

        public static T DeserializeJson<T>(string content)
        {
            T item = default(T);
            try
            {
                // Json.NET returns null for the text "null", so a reference type T can come back
                // null without an exception.
                item = JsonConvert.DeserializeObject<T>(content);
            }
            catch (Exception e)
            {
                EnvironmentManager.Instance.Log(true, "DeserializeJson", e.ToString());
                throw e;
            }
            return item;
        }

        public static T DeserializeJson<T>(string content, params object[] converters)
        {
            T item = default(T);
            try
            {
                // Same converter check as the serializing overload, with the same
                // ArgumentException on a non-converter entry.
                var castedConverters = converters.OfType<JsonConverter>().ToArray();
                if (castedConverters.Length != converters.Length)
                    throw new ArgumentException("Converters must be of type Newtonsoft.Json.JsonConverter");
                item = JsonConvert.DeserializeObject<T>(content, castedConverters);
            }
            catch (Exception e)
            {
                EnvironmentManager.Instance.Log(true, "DeserializeJson", e.ToString());
                throw e;
            }
            return item;
        }
    }
}
