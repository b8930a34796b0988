/*
 * Holds one 16-byte half of a group name under ConnectedDevicesInfo. Name decodes all 16 bytes as
 * UTF-16, which is 8 characters including any trailing NULs. The byte overload of
 * SetGroupNameAsync sends its array as given.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping
{
	using global::Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
	using System.Linq;
	using System.Text;
	using System.Threading.Tasks;

	public class GroupNameBase : PcsParameter<byte[]>
	{
		public const int PackageSize = 16;

		private ConnectedDevicesInfoPropertyIds _groupPropIdName;
		public string Name
		{
			get
			{
				return Encoding.Unicode.GetString(Data, 0, PackageSize);
			}
		}

		public GroupNameBase(IPcsParameterHandler parameterHandler, ConnectedDevicesInfoPropertyIds groupIdName)
			: base(new ParameterMetaData(TopicIds.ConnectedDevicesInfo, (byte)groupIdName, PropertyType.Medium, nameof(GroupName), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
		{
			_groupPropIdName = groupIdName;
		}

		public async Task<bool> SetGroupNameAsync(string name)
		{
			// The string is padded with spaces or cut to exactly 16 characters. For example,
			// "Hall" gains 12 spaces.
			name = name.PadRight(PackageSize).Substring(0, PackageSize);
			// Each character becomes one byte holding only its low 8 bits.
			byte[] nameToByte = name.Select(c => (byte)c).ToArray();
			return await SetAsync(nameToByte);
		}

		public async Task<bool> SetGroupNameAsync(byte[] nameToByte)
		{
			return await SetAsync(nameToByte);
		}

		public async Task GetGroupNameAsync(bool forceLoad = false)
		{
			await GetAsync(forceLoad);
		}
	}
}
