using System.Xml.Serialization;

namespace BriroFen.Common.CustomMetadata
{
    /// <summary>
    /// Used for serialization/deserialization of custom metadata of type <see cref="T"/>
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [XmlRoot(ElementName = "MetadataStream", Namespace=NamespaceConstants.OnvifNamespace)]
    public class CustomMetadataStream<T> where T : new()
    {
        /// <summary>
        /// XmlSerializer needs this constructor to deserialize. It leaves VideoAnalytics null.
        /// </summary>
        public CustomMetadataStream()
        {

        }

        /// <summary>
        /// Builds the whole MetadataStream, VideoAnalytics, Extension, Data nesting in one step, so
        /// Serialize never emits an empty wrapper.
        /// </summary>
        public CustomMetadataStream(T data)
        {
            this.VideoAnalytics = new CustomVideoAnalytics<T>
            {
                Extension = new CustomExtension<T>
                {
                    Data = data
                }
            };
        }

        [XmlElement(ElementName = "VideoAnalytics", Namespace=NamespaceConstants.OnvifNamespace)]
        public CustomVideoAnalytics<T> VideoAnalytics { get; set; }
    }

    /// <summary>
    /// Used for serialization/deserialization of custom metadata of type <see cref="T"/>
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [XmlRoot(ElementName="VideoAnalytics", Namespace=NamespaceConstants.OnvifNamespace)]
    public class CustomVideoAnalytics<T> where T:new ()
    {
        [XmlElement(ElementName="Extension", Namespace=NamespaceConstants.OnvifNamespace)]
        public CustomExtension<T> Extension { get; set; }
    }

    /// <summary>
    /// Used for serialization/deserialization of custom metadata of type <see cref="T"/>
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [XmlRoot(ElementName="Extension", Namespace=NamespaceConstants.OnvifNamespace)]
    public class CustomExtension<T> where T:new ()
    {
        /// <summary>
        /// The empty namespace takes the payload out of the ONVIF namespace. The payload's element
        /// is named Data, and its child elements are written unqualified.
        /// </summary>
        [XmlElement(Namespace="")]
        public T Data { get; set; }
    }
}
