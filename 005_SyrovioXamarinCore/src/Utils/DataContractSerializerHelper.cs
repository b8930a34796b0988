using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;


namespace Syrovio.Xamarin.Core.Utils
{
    /// <summary>
    /// A help for serializing DataContract object to string and vice-versa
    /// </summary>
    public static class DataContractSerializerHelper
    {
        /// <summary>
        /// Serialize a DataContract object and return result as string
        /// </summary>
        /// <typeparam name="T">DataContract Type</typeparam>
        /// <param name="graph">DataContract instance</param>
        /// <returns>string with serialized DataContract object</returns>
        public static string SerializeToString<T>(T graph)
        {
            using (var ms = new MemoryStream())
            {
                SerializeToStream(graph, ms);
                byte[] data = ms.ToArray();
                return Encoding.UTF8.GetString(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Serialize a DataContract object to a stream
        /// </summary>
        /// <typeparam name="T">DataContract type</typeparam>
        /// <param name="graph">DataContract instance</param>
        /// <param name="stream">Stream target for data serializado</param>
        public static void SerializeToStream<T>(T graph, Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            var serializer = new DataContractSerializer(typeof(T));
            serializer.WriteObject(stream, graph);
        }


        /// <summary>
        /// Deserialize a string and recover a DataContract object
        /// </summary>
        /// <typeparam name="T">DataContract object</typeparam>
        /// <param name="serializedObject">String with serialized DataContract object</param>
        /// <returns>DataContract object</returns>
        public static T DeserializeFromString<T>(string serializedObject)
        {
            if (serializedObject == null)
                throw new ArgumentNullException("serializedObject");

            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(serializedObject)))
            {
                return DeserializeFromStream<T>(ms);
            }
        }

        /// <summary>
        /// Deserialize a stream of data and recover a DataContract object
        /// </summary>
        /// <typeparam name="T">DataContract type</typeparam>
        /// <param name="stream">Stream with serialized DataContract object</param>
        /// <returns>DataContract object</returns>
        public static T DeserializeFromStream<T>(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            var deserializer = new DataContractSerializer(typeof(T));
            return (T)deserializer.ReadObject(stream);
        }
    }
}
