using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using System;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.FirmwareUpdate
{
/// <summary>
	/// GATT Profile | Firmware Update
	/// </summary>
	public class StatusPackage : PcsParameter<byte[]>
	{
		#region Protected fields

		public const int PackageSize = 10;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parameterHandler">
		/// The <see cref="IPcsParameterHandler"/> object to use for sending a getter requests.
		/// </param>
		public StatusPackage(IPcsParameterHandler parameterHandler)
			: base(new ParameterMetaData(TopicIds.FirmwareUpdater, 2, PropertyType.Medium, typeof(StatusPackage).Name, StopConditions.None, 8), parameterHandler, new byte[PackageSize])
		{ }

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the remaining bytes.
		/// </summary>
		/// <value>The remaining bytes.</value>
		public uint RemainingBytes
		{
			get
			{
				return BitConverter.ToUInt32(Data, 0);
			}
			set
			{
				byte[] tmp = BitConverter.GetBytes(value);
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(tmp);
				}
				Data[0] = tmp[0];
				Data[1] = tmp[1];
				Data[2] = tmp[2];
				Data[3] = tmp[3];
			}
		}

		/// <summary>
		/// Gets or sets the next expected address.
		/// </summary>
		/// <value>The next expected address.</value>
		public uint NextExpectedAddress
		{
			get
			{
				return BitConverter.ToUInt32(Data, 4);
			}
			set
			{
				byte[] tmp = BitConverter.GetBytes(value);
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(tmp);
				}
				Data[4] = tmp[0];
				Data[5] = tmp[1];
				Data[6] = tmp[2];
				Data[7] = tmp[3];
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is sent file CRC valid.
		/// </summary>
		/// <value><c>true</c> if this instance is sent file CRC valid; otherwise, <c>false</c>.</value>
		public bool IsSentFileCrcValid
		{
			get
			{
				return Data[8] != 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is invalid address.
		/// </summary>
		/// <value><c>true</c> if this instance is invalid address; otherwise, <c>false</c>.</value>
		public bool IsInvalidAddress
		{
			get
			{
				return Data[9] != 0;
			}
		}

		#endregion
	}
}
