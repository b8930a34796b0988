/*
 * Holds the addressing and framing data for one protocol parameter: topic, property id byte,
 * property type, display name, stop condition and package size, along with size constants per
 * property type. Every property except ParameterName can be changed after construction.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    public class ParameterMetaData
    {
        public const int FirmwarePackageSize = 8;
        public const int LongPropertyMaxPayloadSize = 12;
        public const int MediumPropertyMaxPayloadSize = 12;
        
        /// <summary>
        /// For each type the pack size equals header plus data: Short 8 + 4 = 12, Medium 3 + 17 =
        /// 20, Long 8 + 12 = 20.
        /// </summary>
        public const int ShortPropertyMaxPayloadPackSize = 12;
        public const int MediumPropertyMaxPayloadPackSize = 20;
        public const int LongPropertyMaxPayloadPackSize = 20;

        public const int ShortPropertyMaxPayloadDataSize = 4;
        public const int MediumPropertyMaxPayloadDataSize = 17;
        public const int LongPropertyMaxPayloadDataSize = 12;
        public const int ShortPropertyMaxPayloadHeaderSize = 8;

        public const int MediumPropertyMaxPayloadHeaderSize = 3;
        public const int LongPropertyMaxPayloadHeaderSize = 8;


        public TopicIds TopicId { get; set; }
        public byte PropertyId  { get; set; }
        public PropertyType PropertyType  { get; set; }
        public string ParameterName { get; }
        public StopConditions StopCondition { get; set; }
        public byte PackageSize { get; set; }


        /// <summary>
        /// The defaults, no stop condition and size 8, match what ParameterFactory uses for values
        /// that are not strings.
        /// </summary>
        public ParameterMetaData(TopicIds topicId, byte propertyId, PropertyType propertyType, string parameterName,
            StopConditions stopCondition = StopConditions.None, 
            byte packageSize = 8)
        {
            TopicId = topicId;
            PropertyId = propertyId;
            PropertyType = propertyType;
            ParameterName = parameterName;
            StopCondition = stopCondition;
            PackageSize = packageSize;
        }

        /// <summary>
        /// The same from the raw topic and property type bytes of the protocol.
        /// </summary>
        public ParameterMetaData(byte topicId, byte propertyId, byte propertyType, string parameterName,
            StopConditions stopCondition = StopConditions.None,
            byte packageSize = 8)
            : this((TopicIds)topicId, propertyId, (PropertyType)propertyType, parameterName, stopCondition, packageSize)
        {
        }

        /// <summary>
        /// Shows the topic both as its number and its name, then the parameter name and type,
        /// giving text shaped like [topic.property] Topic.Name   (Type T).
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}.{1}] {2}.{3}   (Type {4})", (int)TopicId, PropertyId, TopicId, ParameterName,
                PropertyType);
        }
    }
}
