/*
 * Flat, SQLite-mapped record of one controller's commissioning. Most columns are pass-through
 * properties that read and write straight into the wrapped ControllerInfo and Configuration
 * objects, which are themselves marked Ignore, so the table sees only the flattened columns.
 * Writing a column therefore changes the wrapped object at once, and reading one reflects any
 * change made to that object elsewhere. Type is the only property written into both objects. Error
 * values, mute flags and presentation mode live on the record itself rather than in the wrapped
 * objects.
 */
namespace Syrovio.Xamarin.Core.Models.App
{
    using System;

    using ControllerCommunication;
    using ControllerCommunication.BleParameters.Configuration;
    using ControllerCommunication.Controller;
    using ControllerCommunication.Controller.Configuration;

    using SQLite;

    using SQLiteNetExtensions.Attributes;

    public class Commissioning
    {
        /// <summary>
        /// SQLite-net builds rows through this parameterless constructor, so it creates fresh
        /// wrapped objects before any column setter runs; without them every pass-through setter
        /// would throw.
        /// </summary>
        public Commissioning()
            : this(new ControllerInfo(), new Configuration())
        {
        }

        /// <summary>
        /// The given objects are stored, not copied, so edits made through this record show up in
        /// them and the other way round. Null arguments make every pass-through property throw on
        /// access.
        /// </summary>
        public Commissioning(ControllerInfo controllerInfo, Configuration configuration)
        {
            this.ControllerInfo = controllerInfo;
            this.Configuration = configuration;
        }

        /// <summary>
        /// Filled in by SQLite on insert because of AutoIncrement.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public DateTime LastModified { get; set; }

        /// <summary>
        /// Indexed for lookups by type. The getter reads only ControllerInfo.Type, but the setter
        /// writes both objects so a loaded row gives Configuration the same type; setting
        /// ControllerInfo.Type directly bypasses that.
        /// </summary>
        [Indexed]
        public ControllerType Type
        {
            get => this.ControllerInfo.Type;
            set
            {
                this.ControllerInfo.Type = value;
                this.Configuration.Type = value;
            }
        }

        /// <summary>
        /// Stored as the foreign key to ControllerInfo, but the value lives in ControllerInfo.Id,
        /// so setting it changes the wrapped object's own Id.
        /// </summary>
        [ForeignKey(typeof(ControllerInfo))]
        public Guid DeviceId
        {
            get => this.ControllerInfo.Id;
            set => this.ControllerInfo.Id = value;
        }

        public string Gtin
        {
            get => this.ControllerInfo.Gtin;
            set => this.ControllerInfo.Gtin = value;
        }

        public string SerialNumber
        {
            get => this.ControllerInfo.SerialNumber;
            set => this.ControllerInfo.SerialNumber = value;
        }

        public string FwVersion
        {
            get => this.ControllerInfo.FwVersion;
            set => this.ControllerInfo.FwVersion = value;
        }

        public string HwVersion
        {
            get => this.ControllerInfo.HwVersion;
            set => this.ControllerInfo.HwVersion = value;
        }

        public string AdminPassword
        {
            get => this.ControllerInfo.AdminPassword;
            set => this.ControllerInfo.AdminPassword = value;
        }

        public string UserPassword
        {
            get => this.ControllerInfo.UserPassword;
            set => this.ControllerInfo.UserPassword = value;
        }

        public bool UserPasswordLocked
        {
            get => this.ControllerInfo.UserPasswordLocked;
            set => this.ControllerInfo.UserPasswordLocked = value;
        }

        public string DeviceName
        {
            get => this.ControllerInfo.Name;
            set => this.ControllerInfo.Name = value;
        }

        public string DeviceDescription
        {
            get => this.ControllerInfo.Description;
            set => this.ControllerInfo.Description = value;
        }

        /// <summary>
        /// Configuration has its own Name and Description, separate from DeviceName and
        /// DeviceDescription, which map to ControllerInfo.
        /// </summary>
        public string ConfigurationName
        {
            get => this.Configuration.Name;
            set => this.Configuration.Name = value;
        }

        public string ConfigurationDescription
        {
            get => this.Configuration.Description;
            set => this.Configuration.Description = value;
        }

        #region Configuration Group

        /// <summary>
        /// Each property in this group maps one-to-one to the same-named Configuration member and
        /// keeps its type, so byte levels range 0 to 255 and ushort values 0 to 65535.
        /// </summary>
        public bool DayLightRegulation
        {
            get => this.Configuration.DayLightRegulation;
            set => this.Configuration.DayLightRegulation = value;
        }

        public PushButtonBehaviours PushButtonBehaviour
        {
            get => this.Configuration.PushButtonBehaviour;
            set => this.Configuration.PushButtonBehaviour = value;
        }

        public bool LsAutomaticSwitchOff
        {
            get => this.Configuration.LsAutomaticSwitchOff;
            set => this.Configuration.LsAutomaticSwitchOff = value;
        }

        public bool LsAutomaticSwitchOn
        {
            get => this.Configuration.LsAutomaticSwitchOn;
            set => this.Configuration.LsAutomaticSwitchOn = value;
        }

        public byte MaxLightLevel
        {
            get => this.Configuration.MaxLightLevel;
            set => this.Configuration.MaxLightLevel = value;
        }

        public bool MdAutomaticSwitchOn
        {
            get => this.Configuration.MdAutomaticSwitchOn;
            set => this.Configuration.MdAutomaticSwitchOn = value;
        }

        public byte MinLightLevel
        {
            get => this.Configuration.MinLightLevel;
            set => this.Configuration.MinLightLevel = value;
        }

        public ushort MinTwLevel
        {
            get => this.Configuration.MinTwLevel;
            set => this.Configuration.MinTwLevel = value;
        }

        public ushort MaxTwLevel
        {
            get => this.Configuration.MaxTwLevel;
            set => this.Configuration.MaxTwLevel = value;
        }

        public TwDetectionModes TwDetectionMode
        {
            get => this.Configuration.TwDetectionMode;
            set => this.Configuration.TwDetectionMode = value;
        }

        public bool MotionDetection
        {
            get => this.Configuration.MotionDetection;
            set => this.Configuration.MotionDetection = value;
        }

        public ushort RegulationValue
        {
            get => this.Configuration.RegulationValue;
            set => this.Configuration.RegulationValue = value;
        }

        public byte StandByLevel
        {
            get => this.Configuration.StandByLevel;
            set => this.Configuration.StandByLevel = value;
        }

        public bool StandByLevelState
        {
            get => this.Configuration.StandByLevelState;
            set => this.Configuration.StandByLevelState = value;
        }

        public ushort StandByTime
        {
            get => this.Configuration.StandByTime;
            set => this.Configuration.StandByTime = value;
        }

        /// <summary>
        /// Stored as a byte while Configuration holds a StatesAfterFailure enum; the casts convert
        /// both ways, and a byte with no matching enum member is stored without error.
        /// </summary>
        public byte StateAfterPowerFailure
        {
            get => (byte) this.Configuration.StateAfterPowerFailure;
            set => this.Configuration.StateAfterPowerFailure = (StatesAfterFailure) value;
        }

        public byte SwitchOnLevel
        {
            get => this.Configuration.SwitchOnLevel;
            set => this.Configuration.SwitchOnLevel = value;
        }

        public byte SwitchOnMode
        {
            get => this.Configuration.SwitchOnMode;
            set => this.Configuration.SwitchOnMode = value;
        }

        public ushort SwitchOffDelayTime
        {
            get => this.Configuration.SwitchOffDelayTime;
            set => this.Configuration.SwitchOffDelayTime = value;
        }

        public byte Tolerance
        {
            get => this.Configuration.Tolerance;
            set => this.Configuration.Tolerance = value;
        }

        #endregion

        #region Live Data

        /// <summary>
        /// Kept on the record itself, outside the wrapped objects, so copies such as
        /// ToCommissioning must carry these values over explicitly.
        /// </summary>
        public byte ControllerErrors { get; set; }

        public byte ErrorMuteFlags { get; set; }

        #endregion

        #region Application Settings

        /// <summary>
        /// A stored column of its own, not a pass-through to either wrapped object.
        /// </summary>
        public bool PresentationMode { get; set; }

        #endregion

        #region Complex Types, Hold Other Objects

        /// <summary>
        /// Ignore keeps SQLite from mapping the object itself; its data reaches the table only
        /// through the pass-through columns. The protected setter lets subclasses swap in another
        /// instance, which changes what every pass-through reads.
        /// </summary>
        [Ignore]
        public ControllerInfo ControllerInfo { get; protected set; }

        [Ignore]
        public Configuration Configuration { get; protected set; }

        #endregion

        #region Special handler values

        /// <summary>
        /// True only when SwitchOffDelayTime equals exactly 32767, so 32766 or 32768 give false;
        /// Ignore keeps this computed flag out of the table.
        /// </summary>
        [Ignore]
        public bool IsInPirTestMode => this.SwitchOffDelayTime == 32767;

        #endregion
    }
}
