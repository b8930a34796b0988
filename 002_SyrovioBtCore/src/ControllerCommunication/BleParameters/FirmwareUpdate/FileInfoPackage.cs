namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.FirmwareUpdate
{
	using global::Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
	using System;

	/// <summary>
	/// GATT Profile | Firmware Update
	/// </summary>
	public class FileInfoPackage : PcsParameter<byte[]>
	{
		#region Protected fields

		public const int PackageSize = 16;

		#endregion

		#region  Enum members of step 0 - Start update request

		/// <summary>
		/// Enum for all data byte series.
		/// </summary>
		private enum FileInfoPackageIndexes: int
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
			Flags = 10,
			/// <summary>Data index for the number of pages written</summary>
			WrittenPages = 11,
			/// <summary>Data index for the device id.</summary>
			DeviceID = 12,
			/// <summary>Data index for the total number of pages. </summary>
			TotalPages = 13,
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
			/// <summary>8 Reserved 1.</summary>
			RESERVED1 = 0x02,
			/// <summary>8 Reserved 2.</summary>
			RESERVED2 = 0x04,
			/// <summary>8 Reserved 3.</summary>
			RESERVED3 = 0x08,
			/// <summary>8 Reserved 4.</summary>
			RESERVED4 = 0x10,
			/// <summary>8 Reserved 5.</summary>
			RESERVED5 = 0x20,
			/// <summary>8 Reserved 6.</summary>
			RESERVED6 = 0x40,
			/// <summary>8 Reserved 7.</summary>
			RESERVED7 = 0x80,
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
		public FileInfoPackage(IPcsParameterHandler parameterHandler)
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
				return BitConverter.ToUInt32(Data, (int)FileInfoPackageIndexes.FileSize);
			}
			set
			{
				byte[] tmp = BitConverter.GetBytes(value);
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(tmp);
				}
				Data[(int)FileInfoPackageIndexes.FileSize + 0] = tmp[0];
				Data[(int)FileInfoPackageIndexes.FileSize + 1] = tmp[1];
				Data[(int)FileInfoPackageIndexes.FileSize + 2] = tmp[2];
				Data[(int)FileInfoPackageIndexes.FileSize + 3] = tmp[3];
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
				return BitConverter.ToUInt16(Data, (int)FileInfoPackageIndexes.FileCrc16);
			}
			set
			{
				byte[] tmp = BitConverter.GetBytes(value);
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(tmp);
				}
				Data[(int)FileInfoPackageIndexes.FileCrc16 + 0] = tmp[0];
				Data[(int)FileInfoPackageIndexes.FileCrc16 + 1] = tmp[1];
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
				return new Version((int)Data[(int)FileInfoPackageIndexes.FirmwareVersionMajor],
								   (int)Data[(int)FileInfoPackageIndexes.FirmwareVersionMinor],
								   (int)BitConverter.ToUInt16(Data, (int)FileInfoPackageIndexes.FirmwareVersionBuild));
			}
			set
			{
				Data[(int)FileInfoPackageIndexes.FirmwareVersionMajor] = (byte)value.Major;
				Data[(int)FileInfoPackageIndexes.FirmwareVersionMinor] = (byte)value.Minor;
				byte[] tmp = BitConverter.GetBytes((Int16)value.Build);
				Data[(int)FileInfoPackageIndexes.FirmwareVersionBuild + 0] = tmp[0];
				Data[(int)FileInfoPackageIndexes.FirmwareVersionBuild + 1] = tmp[1];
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
				return Data[(int)FileInfoPackageIndexes.Flags];
			}
			set
			{
				Data[(int)FileInfoPackageIndexes.Flags] = value;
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
				return Data[(int)FileInfoPackageIndexes.WrittenPages];
			}
			set
			{
				Data[(int)FileInfoPackageIndexes.WrittenPages] = value;
			}
		}

		/// <summary>
		/// Gets or sets the device ID.
		/// </summary>
		/// <value>The device ID.</value>
		private byte DeviceId
		{
			get
			{
				return Data[(int)FileInfoPackageIndexes.DeviceID];
			}
			set
			{
				Data[(int)FileInfoPackageIndexes.DeviceID] = value;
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
		/// Sets the device identifier with the specific controller type.
		/// </summary>
		/// <param name="ctrlType">The controller type.</param>
		public void SetDeviceID(ControllerTypes ctrlType)
		{
			switch (ctrlType)
			{
				case ControllerTypes.LuxEyeSwitch:
				case ControllerTypes.LuxEyeDali:
					IsLuxEye = true;
					break;

				case ControllerTypes.DaliEcoBt:
					IsDaliEcoBt = true;
					break;

				case ControllerTypes.DaliAcuBt:
					IsDaliAcuBt = true;
					break;

				case ControllerTypes.DaliEcoRtcBt:
					IsDaliEcoRtcBt = true;
					break;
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
				return Data[(int)FileInfoPackageIndexes.TotalPages];
			}
			set
			{
				Data[(int)FileInfoPackageIndexes.TotalPages] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if the actual device is LUX eye.
		/// </summary>
		/// <value><c>true</c> if is lux eye; otherwise, <c>false</c>.</value>
		public bool IsLuxEye
		{
			get
			{
				return DeviceId == 0;
			}
			set
			{
				if (value)
				{
					DeviceId = 0;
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
				return DeviceId == 1;
			}
			set
			{
				if (value)
				{
					DeviceId = 1;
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
				return DeviceId == 3;
			}
			set
			{
				if (value)
				{
					DeviceId = 3;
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
				return DeviceId == 2;
			}
			set
			{
				if (value)
				{
					DeviceId = 2;
				}
			}
		}

		public bool IsDaliEcoRtcBt
		{
			get
			{
				return DeviceId == 2;
			}
			set
			{
				if (value)
				{
					DeviceId = 2;
				}
			}
		}

		#endregion
	}
}
