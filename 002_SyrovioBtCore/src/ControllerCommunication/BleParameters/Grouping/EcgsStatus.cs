/*
 * Reads ConnectedDevicesInfo property 3 as 16 bytes holding two 64-bit bitmasks. Bytes 0–7 mark
 * which device addresses exist and bytes 8–15 mark which are new. Load it with GetParametersAsync
 * before querying it.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping
{
	using global::Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
	using System;
	using System.Threading.Tasks;

	public class EcgsStatus : PcsParameter<byte[]>
	{
		private enum MetaDataIndexes : int
		{
			AddressesBitmask = 0,
			NewDevicesBitmask = 8,
		}

		public const int PackageSize = 16;

		public ulong AddressesBitmask
		{
			get
			{
				// BitConverter reads the bytes in the platform's byte order.
				return BitConverter.ToUInt64(Data, (int)MetaDataIndexes.AddressesBitmask);
			}
		}

		public ulong NewDevicesBitmask
		{
			get
			{
				return BitConverter.ToUInt64(Data, (int)MetaDataIndexes.NewDevicesBitmask);
			}
		}

		public EcgsStatus(IPcsParameterHandler parameterHandler)
			: base(new ParameterMetaData(TopicIds.ConnectedDevicesInfo, 3, PropertyType.Medium, nameof(EcgsStatus), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
		{
		}

		/// <summary>
		/// Passes GetAsync's success flag and bytes through unchanged.
		/// </summary>
		public async Task<(bool success, byte[] parameters)> GetParametersAsync(bool forceLoad = false)
		{
			(bool success, byte[] res) = await GetAsync(forceLoad);
			return (success, res);
		}

		public bool IsDeviceExisting(int deviceAddress)
		{
			// Bit n stands for address n, so address 5 tests mask 0x20. Only addresses 0–63 map to
			// distinct bits, because C# keeps just the low six bits of a ulong shift count.
			return (AddressesBitmask & ((ulong)1 << deviceAddress)) > 0;
		}

		public bool IsDeviceNew(int deviceAddress)
		{
			return (NewDevicesBitmask & ((ulong)1 << deviceAddress)) > 0;
		}
	}
}
