/*
 * Tests two serializers on one shared Payload. The helper Serializer round-trips a payload through
 * XML and through JSON. For JSON it takes extra arguments as converters and refuses any argument
 * that is not one. The aliased MessageSerializer writes XML with or without namespace
 * declarations. It reads XML back either generically or by a runtime type. Each test works from
 * the readonly payload field and never changes it.
 */
using System;
using System.Collections.Generic;
using BriroFen.Common.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Xunit;
using MessageSerializer = Common.Communication.TwoWayCommunication.Helpers.Serializer;

namespace BriroFen.Common.Tests
{
    /// <summary>
    /// A string, an enum and a list, so each serializer is checked on text, on an enum value and on
    /// a collection.
    /// </summary>
    public class Payload
    {
        public string Name { get; set; }

        public DayOfWeek Day { get; set; }

        public List<int> Values { get; set; }
    }

    public class SerializerTests
    {
        /// <summary>
        /// Friday makes the enum's form visible: StringEnumConverter writes it as the name "Friday"
        /// rather than its number 5.
        /// </summary>
        private readonly Payload payload = new Payload { Name = "camera", Day = DayOfWeek.Friday, Values = new List<int> { 1, 2 } };

        [Fact]
        public void XmlAndJsonRoundTrip()
        {
            var fromXml = Serializer.Deserialize<Payload>(Serializer.Serialize(payload));
            var fromJson = Serializer.DeserializeJson<Payload>(Serializer.SerializeJson(payload));

            // Packing both names into arrays checks the XML and the JSON result in one assertion.
            Assert.Equal(new[] { "camera", "camera" }, new[] { fromXml.Name, fromJson.Name });
            Assert.Equal(new List<int> { 1, 2 }, fromXml.Values);
            Assert.Equal(DayOfWeek.Friday, fromJson.Day);
        }

        [Fact]
        public void JsonConvertersAreUsedAndAnythingElseIsRefused()
        {
            var json = Serializer.SerializeJson(payload, new StringEnumConverter());

            Assert.Contains("\"Day\":\"Friday\"", json);
            Assert.Equal(DayOfWeek.Friday, Serializer.DeserializeJson<Payload>(json, new StringEnumConverter()).Day);
            // The converter arguments are checked one by one, so a string after a valid converter
            // still makes the call fail.
            Assert.Throws<ArgumentException>(() => Serializer.SerializeJson(payload, new StringEnumConverter(), "not a converter"));
            // The cast turns null into a single null element of the argument list rather than a
            // null list, and that element is refused like any other non-converter.
            Assert.Throws<ArgumentException>(() => Serializer.DeserializeJson<Payload>(json, (object)null));
            Assert.ThrowsAny<Exception>(() => Serializer.Deserialize<Payload>("not xml"));
        }

        [Fact]
        public void MessageSerializerWritesWithAndWithoutNamespaces()
        {
            var full = MessageSerializer.Serialize(payload);
            var plain = MessageSerializer.SerializeWithoutXmlNamespaces(payload);

            Assert.Contains("xmlns:xsi", full);
            Assert.DoesNotContain("xmlns", plain);
            Assert.DoesNotContain("<?xml", plain);
            Assert.Contains("<Name>camera</Name>", plain);
            // A null object gives null, not an empty string.
            Assert.Null(MessageSerializer.SerializeWithoutXmlNamespaces(null));
            Assert.Equal("camera", MessageSerializer.Deserialize<Payload>(full).Name);
            Assert.Equal("camera", ((Payload)MessageSerializer.Deserialize(full, typeof(Payload))).Name);
        }

        [Fact]
        public void MessageSerializerGivesDefaultForANilRootAndThrowsForMalformedXml()
        {
            // A root marked xsi:nil gives default(T), which is null for this class.
            Assert.Null(MessageSerializer.Deserialize<Payload>("<Payload xsi:nil=\"true\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />"));
            // A root that is never closed throws InvalidOperationException rather than returning a
            // default.
            Assert.Throws<InvalidOperationException>(() => MessageSerializer.Deserialize<Payload>("<Payload>"));
        }
    }
}
