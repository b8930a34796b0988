/*
 * Defines the swarm configuration as PcsParameter classes on the Swarm topic. Single-value
 * parameters use indices 0 to 9, all as Short with the same trailing 8 and no stop condition.
 * SwarmConfigurationBulk reads the same settings as one Medium 17-byte record at index 0 and maps
 * each field to a fixed byte offset. TriggerZonesBitmask appears both as its own uint parameter
 * and as four bytes of the bulk record, and both offer the same zone-check helpers.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Swarm
{
    /// <summary>
    /// Swarm index 1; the value is a single byte.
    /// </summary>
    public class Area : PcsParameter<byte>
    {
        #region Constructors

        public Area(IPcsParameterHandler parameterHandler, byte initValue) : base(new ParameterMetaData(TopicIds.Swarm, 1, PropertyType.Short, "Area", StopConditions.None, 8), parameterHandler, initValue)
        {
        }

        #endregion
    }

        public class CentralOffCommand : PcsParameter<byte>
    {
        #region Constructors

        public CentralOffCommand(IPcsParameterHandler parameterHandler, byte initValue) : base(new ParameterMetaData(TopicIds.Swarm, 7, PropertyType.Short, "CentralOffCommand", StopConditions.None, 8), parameterHandler, initValue)
        {
        }

        #endregion
    }

        public class CentralOnCommand : PcsParameter<byte>
    {
        #region Constructors

        public CentralOnCommand(IPcsParameterHandler parameterHandler, byte initValue) : base(new ParameterMetaData(TopicIds.Swarm, 6, PropertyType.Short, "CentralOnCommand", StopConditions.None, 8), parameterHandler, initValue)
        {
        }

        #endregion
    }

        /// <summary>
        /// Swarm index 0, the same index as the bulk record but with PropertyType Short instead of
        /// Medium.
        /// </summary>
        public class Enable : PcsParameter<bool>
    {
        #region Constructors

        public Enable(IPcsParameterHandler parameterHandler, bool initValue) : base(new ParameterMetaData(TopicIds.Swarm, 0, PropertyType.Short, "Enable", StopConditions.None, 8), parameterHandler, initValue)
        {
        }

        #endregion
    }

        public class MotionDetectionCommand : PcsParameter<byte>
    {
        #region Constructors

        public MotionDetectionCommand(IPcsParameterHandler parameterHandler, byte initValue) : base(new ParameterMetaData(TopicIds.Swarm, 5, PropertyType.Short, "MotionDetectionCommand", StopConditions.None, 8), parameterHandler, initValue)
        {
        }

        #endregion
    }

        /// <summary>
        /// Swarm index 8, a bool like Enable and RtcSync.
        /// </summary>
        public class RepeatMessage : PcsParameter<bool>
    {
        #region Constructors

        public RepeatMessage(IPcsParameterHandler parameterHandler, bool initValue) : base(new ParameterMetaData(TopicIds.Swarm, 8, PropertyType.Short, "RepeatMessage", StopConditions.None, 8), parameterHandler, initValue)
        {
        }

        #endregion
    }

        public class Room : PcsParameter<byte>
    {
        #region Constructors

        public Room(IPcsParameterHandler parameterHandler, byte initValue) : base(new ParameterMetaData(TopicIds.Swarm, 2, PropertyType.Short, "Room", StopConditions.None, 8), parameterHandler, initValue)
        {
        }

        #endregion
    }

        /// <summary>
        /// Swarm index 9, the highest single-value index here; in the bulk record it sits at byte
        /// 12.
        /// </summary>
        public class RtcSync : PcsParameter<bool>
    {
        #region Constructors

        public RtcSync(IPcsParameterHandler parameterHandler, bool initValue) : base(new ParameterMetaData(TopicIds.Swarm, 9, PropertyType.Short, "RtcSync", StopConditions.None, 8), parameterHandler, initValue)
        {
        }

        #endregion
    }

        public class SwarmConfigurationBulk : PcsParameter<byte[]>
    {
        #region fieldss
        /// <summary>
        /// Bytes 0 to 12 are mapped by DataIndex; bytes 13 to 16 have no property in this class.
        /// </summary>
        public const int PackageSize = 17;
        /// <summary>
        /// Byte offsets into Data. TriggerZonesBitmask takes the four bytes 4 to 7, which is why
        /// MotionDetectionCommand starts at 8.
        /// </summary>
        private enum DataIndex
        {
            Enable = 0,
            Area = 1,
            Room = 2,
            Zone = 3,
            TriggerZonesBitmask = 4,
            MotionDetectionCommand = 8,
            CentralOnCommand = 9,
            CentralOffCommand = 10,
            RepeatMessage = 11,
            RtcSync = 12
        }
        #endregion
        #region Constructors 
        /// <summary>
        /// The record starts as 17 zero bytes, so every property reads false, 0 or enum value 0
        /// until data arrives.
        /// </summary>
        public SwarmConfigurationBulk(IPcsParameterHandler parameterHandler)
        : base(new ParameterMetaData(TopicIds.Swarm, 0, PropertyType.Medium, nameof(SwarmConfigurationBulk), StopConditions.None, 8),
            parameterHandler, new byte[PackageSize]){ }

        #endregion
        #region properties
        public bool Enable
        {
            // Any nonzero byte reads as true; writes store exactly 1 or 0.
            get => Data[(int) DataIndex.Enable] > 0;
            set => Data[(int) DataIndex.Enable] = (byte) (value ? 1 : 0);
        }

        public byte Area
        {
            get => Data[(int) DataIndex.Area];
            set => Data[(int) DataIndex.Area] = value;
        }

        public byte Room
        {
            get => Data[(int) DataIndex.Room];
            set => Data[(int) DataIndex.Room] = value;
        }

        public byte Zone
        {
            get => Data[(int) DataIndex.Zone];
            set => Data[(int) DataIndex.Zone] = value;
        }

        public uint TriggerZonesBitmask
        {
            // Reads bytes 4 to 7 with BitConverter's machine byte order. The setter copies the
            // first four bytes from ByteUtils.ToBytes into the same slots.
            get => BitConverter.ToUInt32(Data, (int) DataIndex.TriggerZonesBitmask);
            set
            {
                byte[] bytes = Utils.ByteUtils.ToBytes(value, 4);
                Data[(int) DataIndex.TriggerZonesBitmask + 0] = bytes[0];
                Data[(int) DataIndex.TriggerZonesBitmask + 1] = bytes[1];
                Data[(int) DataIndex.TriggerZonesBitmask + 2] = bytes[2];
                Data[(int) DataIndex.TriggerZonesBitmask + 3] = bytes[3];
            }
        }

        public Models.Enums.SwarmCommands MotionDetectionCommand
        {
            // The raw byte is cast to the enum with no range check, so undefined values pass
            // through unchanged.
            get => (Models.Enums.SwarmCommands) Data[(int) DataIndex.MotionDetectionCommand];
            set => Data[(int) DataIndex.MotionDetectionCommand] = (byte) value;
        }

        public Models.Enums.SwarmCommands CentralOnCommand
        {
            get => (Models.Enums.SwarmCommands) Data[(int) DataIndex.CentralOnCommand];
            set => Data[(int) DataIndex.CentralOnCommand] = (byte) value;
        }

        public Models.Enums.SwarmCommands CentralOffCommand
        {
            get => (Models.Enums.SwarmCommands)Data[(int) DataIndex.CentralOffCommand];
            set => Data[(int) DataIndex.CentralOffCommand] = (byte) value;
        }

        public bool RepeatMessage
        {
            get => Data[(int) DataIndex.RepeatMessage] > 0;
            set => Data[(int) DataIndex.RepeatMessage] = (byte) (value ? 1 : 0);
        }

        public bool RtcSync
        {
            get => Data[(int) DataIndex.RtcSync] > 0;
            set => Data[(int) DataIndex.RtcSync] = (byte) (value ? 1 : 0);
        }
        #endregion
        #region methods
        public bool IsTriggerZoneAll()
        {
            // True only when all 32 bits are set, 0xFFFFFFFF.
            return this.TriggerZonesBitmask == uint.MaxValue;
        }
        public bool IsTriggerZoneNone()
        {
            return this.TriggerZonesBitmask == 0x00;
        }
        /// <summary>
        /// Inidicates whether the group number is set in the trigger zone bitmask.
        /// </summary>
        /// <param name="groupNr">Group number [0..31].</param>
        /// <returns>TRUE if the group number is part of the trigger zone (bit is set), FALSE otherwise.</returns>
        public bool IsTriggerZoneNr(int groupNr)
        {
            // groupNr is cast to byte without a range check before the bit test.
            return Utils.BitUtils.IsBitSet(this.TriggerZonesBitmask, (byte) groupNr);
        }

        #endregion
    }

        /// <summary>
        /// Standalone uint parameter at Swarm index 4; its helpers test Value in the same way the
        /// bulk record tests its four mapped bytes.
        /// </summary>
        public class TriggerZonesBitmask : PcsParameter<uint>
    {
        #region Constructors

        public TriggerZonesBitmask(IPcsParameterHandler parameterHandler, uint InitialValue) : base(new ParameterMetaData(TopicIds.Swarm, 4, PropertyType.Short, "TriggerZonesBitmask", StopConditions.None, 8), parameterHandler, InitialValue)
        {
        }

        #endregion
        #region methods
        public bool IsTriggerZoneAll()
        {
            return Value == uint.MaxValue;
        }
        public bool IsTriggerZoneNone()
        {
            return Value == 0x00;
        }
        /// <summary>
        /// Inidicates whether the group number is set in the trigger zone bitmask.
        /// </summary>
        /// <param name="groupNr">Group number [0..31].</param>
        /// <returns>TRUE if the group number is part of the trigger zone (bit is set), FALSE otherwise.</returns>
        public bool IsTriggerZoneNr(int groupNr)
        {
            return Utils.BitUtils.IsBitSet(Value, (byte) groupNr);
        }

        #endregion
    }

        /// <summary>
        /// Swarm index 3; the bulk record holds the same field at byte 3.
        /// </summary>
        public class Zone : PcsParameter<byte>
    {
        #region Constructors

        public Zone(IPcsParameterHandler parameterHandler, byte initValue) : base(new ParameterMetaData(TopicIds.Swarm, 3, PropertyType.Short, "Zone", StopConditions.None, 8), parameterHandler, initValue)
        {
        }

        #endregion
    }
}
