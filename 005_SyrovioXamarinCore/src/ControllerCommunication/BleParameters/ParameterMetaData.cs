using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
    /// <summary>
    /// Provides information about a PCS parameter.
    /// </summary>
    public class ParameterMetaData
    {
        /// <summary>
        /// The size of a firmware update package.
        /// </summary>
        public const int FirmwarePackageSize = 8;

        /// <summary>
        /// The length of a long Property type.
        /// </summary>
        public const int LongPropertyMaxPayloadSize = 12;

        /// <summary>
        /// The length of a medium Property type.
        /// </summary>
        public const int MediumPropertyMaxPayloadSize = 12;

        /// <summary>
        /// Initializes a new instance of the ParameterMetaData class.
        /// </summary>
        /// <param name="topicId">The topic id of the parameter.</param>
        /// <param name="propertyId">The property id of the parameter.</param>
        /// <param name="propertyType">The property type of the parameter.</param>
        /// <param name="parameterName">The human readable name of the parameter.</param>
        /// <param name="stopCondition">Determines if the firmware stops value transmission after encountering a null terminated string or a number length.</param>
        /// <param name="packageSize">The number of bytes the parameter has.</param>
        public ParameterMetaData(TopicIds topicId, byte propertyId, PropertyType propertyType, string parameterName, StopCondition stopCondition = StopCondition.None, byte packageSize = FirmwarePackageSize)
        {
            ParameterName = parameterName;
            TopicId = topicId;
            PropertyId = propertyId;
            PropertyType = propertyType;
            StopCondition = stopCondition;
            PackageSize = packageSize;
        }

        /// <summary>
        /// Gets the topic id of the parameter.
        /// </summary>
        public TopicIds TopicId { get; set; }

        /// <summary>
        /// Gets the property id of the parameter.
        /// </summary>
        public byte PropertyId { get; set; }

        /// <summary>
        /// Gets the property type of the parameter.
        /// </summary>
        public PropertyType PropertyType { get; set; }

        /// <summary>
        /// Gets the number of bytes the parameter has.
        /// This value is used to account for padding in the buffer space (A-mode padding).
        /// </summary>
        public byte PackageSize { get; set; }

        /// <summary>
        /// Gets a value that determines if the firmware stops value transmission after encountering a null terminated string or a number length.
        /// </summary>
        public StopCondition StopCondition { get; set; }

        /// <summary>
        /// Gets the human readable name for the parameter.
        /// </summary>
        public string ParameterName { get; }

        /// <summary>
        /// Gets the string representation of the parameter.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} --- Topic {1} Property {2} Type {3}", ParameterName, TopicId, PropertyId, PropertyType);
        }
    }
}
