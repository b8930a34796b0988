/*
 * Converts objects to and from DataContractSerializer XML, through a stream or a UTF-8 string. The
 * string methods wrap a MemoryStream and hand it to the stream methods, which build a new
 * serializer for the static type T on every call.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace Syrovio.Bt.Core.Utils
{
    public static class DataContractSerializerHelper
    {
        public static string SerializeToString<T>(T graph)
        {
            using (var stream = new MemoryStream())
            {
                SerializeToStream(graph, stream);

                // ToArray copies the whole buffer no matter where WriteObject left the stream
                // position, so no rewind is needed.
                var buffer = stream.ToArray();

                // The bytes are decoded as UTF-8, and DeserializeFromString encodes them back the
                // same way.
                return Encoding.UTF8.GetString(buffer, 0, buffer.Length);
            }
        }

        public static void SerializeToStream<T>(T graph, Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            var serializer = new DataContractSerializer(typeof(T));

            serializer.WriteObject(stream, graph);
        }

        public static T DeserializeFromString<T>(string serializedObject)
        {
            if (serializedObject == null)
                throw new ArgumentNullException(nameof(serializedObject));

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(serializedObject)))
            {
                return DeserializeFromStream<T>(stream);
            }
        }

        public static T DeserializeFromStream<T>(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            var serializer = new DataContractSerializer(typeof(T));

            return (T)serializer.ReadObject(stream);
        }
    }
}
