/*
 * Stores one controller setup as a single flat database row by wrapping a ControllerInfo and a
 * Configuration object. Every flattened property reads from and writes through to one of those two
 * objects, while the objects themselves are marked [Ignore] so the table holds only the flat
 * columns. When a row is loaded, the setters fill the objects that the parameterless constructor
 * created. Edits made through this class therefore land in whichever objects it currently holds,
 * and those objects can be shared with the caller.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace Syrovio.Bt.Core.Models.App
{
    public class Commissioning
    {
        /// <summary>
        /// The parameterless constructor is what lets SQLite-net create instances while loading
        /// rows. It must supply fresh objects, because every column setter writes straight into
        /// ControllerInfo or Configuration and would fail on null.
        /// </summary>
        public Commissioning() : this(new ControllerInfo(), new Configuration())
        {
        }

        /// <summary>
        /// Stores the given references without copying them, so later property writes change the
        /// caller's objects too.
        /// </summary>
        public Commissioning(ControllerInfo controllerInfo, Configuration configuration)
        {
            ControllerInfo = controllerInfo;
            Configuration = configuration;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public DateTime LastModified { get; set; }

        #region ControllerInfo

        /// <summary>
        /// Indexed so stored setups can be looked up by controller type.
        /// </summary>
        [Indexed] //idx searchable
        public ControllerTypes Type
        {
            get => ControllerInfo.Type;
            // Writes the type into both objects, which keeps ControllerInfo.Type and
            // Configuration.Type equal as long as the type is set through this property.
            set
            {
                ControllerInfo.Type = value;
                Configuration.Type = value;
            }
        }

        /// <summary>
        /// The device id is kept in ControllerInfo.Id and is declared as the foreign key that links
        /// this row to its ControllerInfo record.
        /// </summary>
        [ForeignKey(typeof(ControllerInfo))]
        public Guid DeviceId
        {
            get => ControllerInfo.Id;
            set => ControllerInfo.Id = value;
        }

        public string Gtin
        {
            get => ControllerInfo.Gtin;
            set => ControllerInfo.Gtin = value;
        }
        public string SerialNumber
        {
            get => ControllerInfo.SerialNumber;
            set => ControllerInfo.SerialNumber = value;
        }
        public string FwVersion
        {
            get => ControllerInfo.FwVersion;
            set => ControllerInfo.FwVersion = value;
        }
        public string HwVersion
        {
            get => ControllerInfo.HwVersion;
            set => ControllerInfo.HwVersion = value;
        }
        public string AdminPassword
        {
            get => ControllerInfo.AdminPassword;
            set => ControllerInfo.AdminPassword = value;
        }
        public string UserPassword
        {
            get => ControllerInfo.UserPassword;
            set => ControllerInfo.UserPassword = value;
        }
        public bool UserPasswordLocked
        {
            get => ControllerInfo.UserPasswordLocked;
            set => ControllerInfo.UserPasswordLocked = value;
        }
        public string DeviceName
        {
            get => ControllerInfo.Name;
            set => ControllerInfo.Name = value;
        }
        public string DeviceDescription
        {
            get => ControllerInfo.Description;
            set => ControllerInfo.Description = value;
        }
        #endregion ControllerInfo

        #region Configuration
        public string ConfigurationName
        {
            get => Configuration.Name;
            set => Configuration.Name = value;
        }
        public string ConfigurationDescription
        {
            get => Configuration.Description;
            set => Configuration.Description = value;
        }
        public bool DayLightRegulation
        {
            get => Configuration.DayLightRegulation;
            set => Configuration.DayLightRegulation = value;
        }
        public PushButtonBehaviours PushButtonBehaviour
        {
            get => Configuration.PushButtonBehaviour;
            set => Configuration.PushButtonBehaviour = value;
        }
        public bool LsAutomaticSwitchOff
        {
            get => Configuration.LsAutomaticSwitchOff;
            set => Configuration.LsAutomaticSwitchOff = value;
        }
        public bool LsAutomaticSwitchOn
        {
            get => Configuration.LsAutomaticSwitchOn;
            set => Configuration.LsAutomaticSwitchOn = value;
        }
        public byte MaxLightLevel
        {
            get => Configuration.MaxLightLevel;
            set => Configuration.MaxLightLevel = value;
        }
        public bool MdAutomaticSwitchOn
        {
            get => Configuration.MdAutomaticSwitchOn;
            set => Configuration.MdAutomaticSwitchOn = value;
        }
        public byte MinLightLevel
        {
            get => Configuration.MinLightLevel;
            set => Configuration.MinLightLevel = value;
        }
        public ushort MinTwLevel
        {
            get => Configuration.MinTwLevel;
            set => Configuration.MinTwLevel = value;
        }
        public ushort MaxTwLevel
        {
            get => Configuration.MaxTwLevel;
            set => Configuration.MaxTwLevel = value;
        }
        public TwDetectionModes TwDetectionMode
        {
            get => Configuration.TwDetectionMode;
            set => Configuration.TwDetectionMode = value;
        }
        public bool MotionDetection
        {
            get => Configuration.MotionDetection;
            set => Configuration.MotionDetection = value;
        }
        public ushort RegulationValue
        {
            get => Configuration.RegulationValue;
            set => Configuration.RegulationValue = value;
        }
        public byte StandByLevel
        {
            get => Configuration.StandByLevel;
            set => Configuration.StandByLevel = value;
        }
        public bool StandByLevelState
        {
            get => Configuration.StandByLevelState;
            set => Configuration.StandByLevelState = value;
        }
        public ushort StandByTime
        {
            get => Configuration.StandByTime;
            set => Configuration.StandByTime = value;
        }
        /// <summary>
        /// Stored as a raw byte and cast to and from StatesAfterFailure. The setter does not check
        /// the value, so any byte is accepted.
        /// </summary>
        public byte StateAfterPowerFailure
        {
            get => (byte) Configuration.StateAfterPowerFailure;
            set => Configuration.StateAfterPowerFailure = (StatesAfterFailure) value;
        }
        public byte SwitchOnLevel
        {
            get => Configuration.SwitchOnLevel;
            set => Configuration.SwitchOnLevel = value;
        }
        public byte SwitchOnMode
        {
            get => Configuration.SwitchOnMode;
            set => Configuration.SwitchOnMode = value;
        }
        public ushort SwitchOffDelayTime
        {
            get => Configuration.SwitchOffDelayTime;
            set => Configuration.SwitchOffDelayTime = value;
        }
        public byte Tolerance
        {
            get => Configuration.Tolerance;
            set => Configuration.Tolerance = value;
        }

        #endregion Configuration

        /// <summary>
        /// These three values have their own backing fields rather than living in ControllerInfo or
        /// Configuration, so they are only kept if callers copy them explicitly.
        /// </summary>
        public byte ControllerErrors { get; set; }
        public byte ErrorMuteFlags { get; set; }
        public bool PresentationMode { get; set; }

        /// <summary>
        /// Not a column. The setter is protected so only derived classes can swap in a different
        /// object.
        /// </summary>
        [Ignore]
        public ControllerInfo ControllerInfo { get; protected set; }

        [Ignore]
        public Configuration Configuration { get; protected set; }

        /// <summary>
        /// Computed from the stored delay and never persisted. It is true only when
        /// SwitchOffDelayTime is exactly 32767.
        /// </summary>
        [Ignore]
        public bool IsInPirTestMode => SwitchOffDelayTime == 32767;
    }

    
}
