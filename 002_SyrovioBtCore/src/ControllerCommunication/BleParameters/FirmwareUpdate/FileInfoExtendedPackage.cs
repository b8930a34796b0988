namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.FirmwareUpdate
{
	using global::Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
	using System;

	/// <summary>
	/// GATT Profile | Firmware Update
	/// </summary>
	public class FileInfoExtendedPackage : PcsParameter<byte[]>
	{
		#region Protected fields

		private const int PackageSize = 17;

		#endregion

		#region  Enum members of step 0 - Start update request

		/// <summary>
		/// Enum for all data byte series.
		/// </summary>
		private enum DataIndexes: int
		{
			/// <summary>Data index for the file size.</summary>
			FileSize = 0,
			/// <summary>Data index for the Crc16 value of the whole file.</summary>
			FileCrc16 = 4,
			/// <summary>Data index for the major value of the file's firmware version.</summary>
			FirmwareVersionMajor = 6,
			/// <summary>Data index for the minor value of the file's firmware version.</summary>
			FirmwareVersionMinor = 7,
			/// <summary>Data index for the build value of the file's firmware version.</summary>
			FirmwareVersionBuild = 8,
			/// <summary>
			/// Data index for flags.
			/// May be the sum of following values (if any):
			/// 0x01: Ignore same firmware. If for example the controller has the same firmware version,
			///       the controller does not "find" a new available firmware. (Suitable for development purposes)
			/// 0x02: Reserved
			/// 0x04: Reserved
			/// 0x08: Reserved
			/// 0x10: Reserved
			/// 0x20: Reserved
			/// 0x40: Reserved
			/// 0x80: Reserved
			/// </summary>
			Flags = 9,
			/// <summary>
			/// Data index for the number of pages written
			/// Only set by Bluetooth module to report progress of FW update; no action by controller
			/// </summary>
			WrittenPages = 10,
			/// <summary>Data index for the device id.</summary>
			DeviceID = 11,
			/// <summary>
			/// Data index for the total number of pages.
			/// Only set by Bluetooth module to report progress of FW update;
			/// no action by controller.
			/// </summary>
			TotalPages = 12,
			/// <summary>
			/// Data index for the starting address of the memory.
			/// </summary>
			StartingAddressOfMemory = 13,
		}

		/// <summary>
		/// Enum for all "ignore flag" bit positions (used for the remote control).
		/// </summary>
		public enum IgnoreFlagsIndex: int
		{
			/// <summary>Bit index for ignoring the same firmware.</summary>
			IgnoreSameFirmware = 0,
			/// <summary>Bit index for using the notifications flow control.</summary>
			UseNotificationsFlowControl = 1,
		}

		/// <summary>
		/// Enum for all "ignore flag" masks.
		/// </summary>
		public enum IgnoreMasks
		{
			/// <summary>Ignore same firmware mask.</summary>
			IGNORE_SAME_FIRMWARE_VERSION = 0x01,
			/// <summary>Reserved 1.</summary>
			RESERVED1 = 0x02,
			/// <summary>Reserved 2.</summary>
			RESERVED2 = 0x04,
			/// <summary>Reserved 3.</summary>
			RESERVED3 = 0x08,
			/// <summary>Reserved 4.</summary>
			RESERVED4 = 0x10,
			/// <summary>Reserved 5.</summary>
			RESERVED5 = 0x20,
			/// <summary>Reserved 6.</summary>
			RESERVED6 = 0x40,
			/// <summary>Reserved 7.</summary>
			RESERVED7 = 0x80,
		}

		/// <summary>
		/// Enum for the actual device Id.
		/// </summary>
		public enum DevicesId
		{
			/// <summary>Id for LUXeye.</summary>
			LUXeye = 0,
			/// <summary>Id for ZigBee.</summary>
			Zigbee = 1,
			/// <summary>Id for DaliEcoBt.</summary>
			DaliEcoBt = 2,
			/// <summary>Id for DaliEcoRtcBt.</summary>
			DaliEcoRtcBt = 2,
			/// <summary>Id for AcuBt.</summary>
			DaliAcuBt = 3,
			/// <summary>Id for BtModule.</summary>
			BtModule = 4,
			/// <summary>Invalid or unknown value.</summary>
			Unknown = 0xFF
		}

		/// <summary>
		/// Index of a special bit to identify the actual device Id by flags.
		/// </summary>
		public enum DeviceIdFlagsIndex
		{
			/// <summary>Id for LUXeye.</summary>
			LUXeye = 0,
			/// <summary>Id for ZigBee.</summary>
			Zigbee = 1,
			/// <summary>Index for DaliEcoEcoBt.</summary>
			DaliEcoBt = 2,
			/// <summary>Index for DaliEcoEcoRtcBt.</summary>
			DaliEcoRtcBt = 2,
			/// <summary>Index for AcuBt.</summary>
			DaliAcuBt = 3,
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parameterHandler">
		/// The <see cref="IPcsParameterHandler"/> object to use for sending a getter requests.
		/// </param>
		public FileInfoExtendedPackage(IPcsParameterHandler parameterHandler)
			: base(new ParameterMetaData(TopicIds.FirmwareUpdater, 0, PropertyType.Medium, nameof(FileInfoPackage), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
		{ }

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the file size.
		/// </summary>
		/// <value>The file size.</value>
		public uint FileSize
		{
			get
			{
				return BitConverter.ToUInt32(Data, (int)DataIndexes.FileSize);
			}
			set
			{
				byte[] tmp = BitConverter.GetBytes(value);
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(tmp);
				}
				Data[(int)DataIndexes.FileSize + 0] = tmp[0];
				Data[(int)DataIndexes.FileSize + 1] = tmp[1];
				Data[(int)DataIndexes.FileSize + 2] = tmp[2];
				Data[(int)DataIndexes.FileSize + 3] = tmp[3];
			}
		}

		/// <summary>
		/// Gets or sets the Crc16 value of the whole file.
		/// </summary>
		/// <value>The file Crc16.</value>
		public ushort FileCrc16
		{
			get
			{
				return BitConverter.ToUInt16(Data, (int)DataIndexes.FileCrc16);
			}
			set
			{
				byte[] tmp = BitConverter.GetBytes(value);
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(tmp);
				}
				Data[(int)DataIndexes.FileCrc16 + 0] = tmp[0];
				Data[(int)DataIndexes.FileCrc16 + 1] = tmp[1];
			}
		}

		/// <summary>
		/// Gets or sets the firmware version.
		/// </summary>
		/// <value>The firmware version.</value>
		public Version FirmwareVersion
		{
			get
			{
				return new Version((int)Data[(int)DataIndexes.FirmwareVersionMajor],
								   (int)Data[(int)DataIndexes.FirmwareVersionMinor],
								   (int)Data[(int)DataIndexes.FirmwareVersionBuild]);
			}
			set
			{
				Data[(int)DataIndexes.FirmwareVersionMajor] = (byte)value.Major;
				Data[(int)DataIndexes.FirmwareVersionMinor] = (byte)value.Minor;
				Data[(int)DataIndexes.FirmwareVersionBuild] = (byte)value.Build;
			}
		}

		/// <summary>
		/// Gets or sets the flags.
		/// </summary>
		/// <value>The flags.</value>
		private byte Flags
		{
			get
			{
				return Data[(int)DataIndexes.Flags];
			}
			set
			{
				Data[(int)DataIndexes.Flags] = value;
			}
		}

		/// <summary>
		/// Gets or sets the written pages counter.
		/// </summary>
		/// <value>The written pages.</value>
		public byte WrittenPages
		{
			get
			{
				return Data[(int)DataIndexes.WrittenPages];
			}
			set
			{
				Data[(int)DataIndexes.WrittenPages] = value;
			}
		}

		/// <summary>
		/// Gets or sets the device ID.
		/// </summary>
		/// <value>The device ID.</value>
		public byte DeviceId
		{
			get
			{
				return Data[(int)DataIndexes.DeviceID];
			}
			set
			{
				Data[(int)DataIndexes.DeviceID] = value;
			}
		}

		/// <summary>
		/// Gets or sets the total pages counter.
		/// </summary>
		/// <value>The total pages.</value>
		public byte TotalPages
		{
			get
			{
				return Data[(int)DataIndexes.TotalPages];
			}
			set
			{
				Data[(int)DataIndexes.TotalPages] = value;
			}
		}

		/// <summary>
		/// Gets or sets the starting address of memory.
		/// </summary>
		/// <value>The starting address of memory.</value>
		public uint StartingAddressOfMemory
		{
			get
			{
				return BitConverter.ToUInt32(Data, (int)DataIndexes.StartingAddressOfMemory);
			}
			set
			{
				byte[] tmp = BitConverter.GetBytes(value);
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(tmp);
				}
				Data[(int)DataIndexes.StartingAddressOfMemory + 0] = tmp[0];
				Data[(int)DataIndexes.StartingAddressOfMemory + 1] = tmp[1];
				Data[(int)DataIndexes.StartingAddressOfMemory + 2] = tmp[2];
				Data[(int)DataIndexes.StartingAddressOfMemory + 3] = tmp[3];
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether allow any version.
		/// </summary>
		/// <value><c>true</c> if allow any version; otherwise, <c>false</c>.</value>
		public bool AllowAnyVersion
		{
			get
			{
				return Utils.BitUtils.IsBitSet(Flags, (byte)FileInfoPackage.IgnoreFlagsIndex.IgnoreSameFirmware);
			}
			set
			{
				if (value)
				{
					Flags = Utils.BitUtils.SetBit(Flags, (byte)FileInfoPackage.IgnoreFlagsIndex.IgnoreSameFirmware);
				}
				else
				{
					Flags = Utils.BitUtils.ResetBit(Flags, (byte)FileInfoPackage.IgnoreFlagsIndex.IgnoreSameFirmware);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether DFU should use a flow control by using notifications of the long characteristic.
		/// </summary>
		/// <value><c>true</c> if use notifications flow control; otherwise, <c>false</c>.</value>
		public bool UseNotificationsFlowControl
		{
			get
			{
				return Utils.BitUtils.IsBitSet(Flags, (byte)FileInfoPackage.IgnoreFlagsIndex.UseNotificationsFlowControl);
			}
			set
			{
				if (value)
				{
					Flags = Utils.BitUtils.SetBit(Flags, (byte)FileInfoPackage.IgnoreFlagsIndex.UseNotificationsFlowControl);
				}
				else
				{
					Flags = Utils.BitUtils.ResetBit(Flags, (byte)FileInfoPackage.IgnoreFlagsIndex.UseNotificationsFlowControl);
				}
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Sets the device identifier with the specific controller type and software type.
		/// </summary>
		/// <param name="ctrlType">The controller type.</param>
		/// <param name="firmwareType">The software type.</param>
		public void SetDeviceIdFromType(ControllerTypes ctrlType, Services.FirmwareUpdateService.FirmwareTypes firmwareType)
		{
			if(firmwareType == Services.FirmwareUpdateService.FirmwareTypes.BtModule)
			{
				DeviceId = (byte)FileInfoExtendedPackage.DevicesId.BtModule;
			}
			else
			{
				switch (ctrlType)
				{
					case ControllerTypes.DaliAcuBt:
						DeviceId = (byte)FileInfoExtendedPackage.DevicesId.DaliAcuBt;
						break;

					case ControllerTypes.DaliEcoBt:
						DeviceId = (byte)FileInfoExtendedPackage.DevicesId.DaliEcoBt;
						break;

					case ControllerTypes.DaliEcoRtcBt:
						DeviceId = (byte)FileInfoExtendedPackage.DevicesId.DaliEcoRtcBt;
						break;

					case ControllerTypes.LuxEyeSwitch:
					case ControllerTypes.LuxEyeDali:
						DeviceId = (byte)FileInfoExtendedPackage.DevicesId.LUXeye;
						break;

					case ControllerTypes.Unknown:
						DeviceId = (byte)FileInfoExtendedPackage.DevicesId.DaliAcuBt;
						break;
				}
			}
		}

		#endregion

		#region Convenience functions

#pragma warning disable
		/// <summary>
		/// Gets or sets a value indicating if the actual device is LUX eye.
		/// </summary>
		/// <value><c>true</c> if is lux eye; otherwise, <c>false</c>.</value>
		public bool IsLuxEye
		{
			get
			{
				return DeviceId == (byte)FileInfoExtendedPackage.DevicesId.LUXeye;
			}
			set
			{
				if (value)
				{
					DeviceId = (byte)FileInfoExtendedPackage.DevicesId.LUXeye;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if the actual device is Zigbee.
		/// </summary>
		/// <value><c>true</c> if is Zigbee; otherwise, <c>false</c>.</value>
		public bool IsZigbee
		{
			get
			{
				return DeviceId == (byte)FileInfoExtendedPackage.DevicesId.Zigbee;
			}
			set
			{
				if (value)
				{
					DeviceId = (byte)FileInfoExtendedPackage.DevicesId.Zigbee;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if the actual device is DALI Acu BT.
		/// </summary>
		/// <value><c>true</c> if is DALI Acu BT; otherwise, <c>false</c>.</value>
		public bool IsDaliAcuBt
		{
			get
			{
				return DeviceId == (byte)FileInfoExtendedPackage.DevicesId.DaliAcuBt;
			}
			set
			{
				if (value)
				{
					DeviceId = (byte)FileInfoExtendedPackage.DevicesId.DaliAcuBt;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if the actual device is DALI Eco BT.
		/// </summary>
		/// <value><c>true</c> if is DALI Eco BT; otherwise, <c>false</c>.</value>
		public bool IsDaliEcoBt
		{
			get
			{
				return DeviceId == (byte)FileInfoExtendedPackage.DevicesId.DaliEcoBt;
			}
			set
			{
				if (value)
				{
					DeviceId = (byte)FileInfoExtendedPackage.DevicesId.DaliEcoBt;
				}
			}
		}

		public bool IsDaliEcoRtcBt
		{
			get
			{
				return DeviceId == (byte)FileInfoExtendedPackage.DevicesId.DaliEcoRtcBt;
			}
			set
			{
				if(value)
				{
					DeviceId = (byte)FileInfoExtendedPackage.DevicesId.DaliEcoRtcBt;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if the actual device is Bt module.
		/// </summary>
		/// <value><c>true</c> if is Bt module; otherwise, <c>false</c>.</value>
		public bool IsBtModule
		{
			get
			{
				return DeviceId == (byte)FileInfoExtendedPackage.DevicesId.BtModule;
			}
			set
			{
				if (value)
				{
					DeviceId = (byte)FileInfoExtendedPackage.DevicesId.BtModule;
				}
			}
		}

		#endregion
	}
}
