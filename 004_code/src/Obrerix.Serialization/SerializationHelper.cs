using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ProtoBuf;

namespace Obrerix.Serialization
{
    public static class SerializationHelper
    {
        private static XmlSerializerNamespaces emptyNamespaces;

        /// <summary>
        /// The stream is disposed once deserialize returns, so the delegate must read everything it
        /// needs before returning.
        /// </summary>
        public static T DeserializeBinary<T>(byte[] data, DeserializeFunc<T> deserialize)
        {
            using (var stream = new MemoryStream(data))
            {
                return deserialize(stream);
            }
        }

        /// <summary>
        /// Uses protobuf-net's Serializer, which needs T and its subtypes to carry ProtoContract
        /// and ProtoInclude attributes.
        /// </summary>
        public static T DeserializeBinary<T>(byte[] data)
        {
            return DeserializeBinary(data, Serializer.Deserialize<T>);
        }

        public static T DeserializeXml<T>(XmlSerializer serializer, string xml) where T: class
        {
            using (var sreader = new StringReader(xml))
            {
                using (var xreader = XmlReader.Create(sreader))
                {
                    // The cast yields null when the root maps to another type, and the callers
                    // check for that.
                    return serializer.Deserialize(xreader) as T;
                }
            }
        }

        public static byte[] SerializeBinary<T>(T obj, SerializeFunc<T> serialize)
        {
            using (var stream = new MemoryStream())
            {
                serialize(stream, obj);
                // ToArray copies all written bytes regardless of the stream's current position.
                return stream.ToArray();
            }
        }

        public static byte[] SerializeBinary<T>(T obj)
        {
            return SerializeBinary(obj, Serializer.Serialize);
        }

        public static string SerializeXml<T>(T obj, XmlSerializer serializer) where T: class
        {
            if (emptyNamespaces == null)
            {
                emptyNamespaces = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the xsi and xsd
                // declarations being added to the root element.
                emptyNamespaces.Add(string.Empty, string.Empty);
            }
            using (StringWriter sw = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sw, new XmlWriterSettings { Indent = true }))
                {
                    serializer.Serialize(writer, obj, emptyNamespaces);
                    return sw.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Represents a method that deserializes an object from a stream.
    /// </summary>
    /// <typeparam name="T">The type of the deserialized object.</typeparam>
    /// <param name="stream">The stream of the serialized object.</param>
    /// <returns>The deserialized object.</returns>
    public delegate T DeserializeFunc<T>(Stream stream);

    /// <summary>
    /// Represents a method that serializes an object to a stream;
    /// </summary>
    /// <typeparam name="T">The type of the serialized object.</typeparam>
    /// <param name="stream">The stream to serialize the object to.</param>
    /// <param name="obj">The object to serialize.</param>
    public delegate void SerializeFunc<T>(Stream stream, T obj);
}
