/*
 * Turns an object of type T into data-contract XML and back, either through a caller's stream or
 * through a UTF-8 string. The string methods wrap the stream methods in a MemoryStream. Every call
 * builds a fresh DataContractSerializer for typeof(T), so both sides of a round trip must use the
 * same T.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization;

namespace Syrovio.Xamarin.Core.Common.Utils
{
    public static class DataContractSerializerHelper
    {
        public static string SerializeToString<T>(T graph)
        {
            using (var ms = new MemoryStream())
            {
                SerializeToStream(graph, ms);
                // ToArray copies only the bytes actually written, so the decoded string carries no
                // unused buffer space.
                var buf = ms.ToArray();
                return Encoding.UTF8.GetString(buf, 0, buf.Length);
            }
        }

        public static void SerializeToStream<T>(T graph, Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            var serializer = new DataContractSerializer(typeof(T));
            serializer.WriteObject(stream, graph);
        }

        public static T DeserializeFromString<T>(string serializedObject)
        {
            if (serializedObject == null)
                throw new ArgumentNullException("serializedObject");

            using (var ms = new MemoryStream(UTF8Encoding.UTF8.GetBytes(serializedObject)))
            {
                return DeserializeFromStream<T>(ms);
            }
        }

        public static T DeserializeFromStream<T>(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            var serializer = new DataContractSerializer(typeof(T));
            var graph = (T)serializer.ReadObject(stream);
            return graph;
        }
    }
}
