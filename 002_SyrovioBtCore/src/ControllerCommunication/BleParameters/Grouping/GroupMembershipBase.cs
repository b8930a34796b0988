/*
 * Holds one 16-byte group membership message. Each byte packs two 4-bit group ids, one per device,
 * so one message covers 32 devices. GetGroupId reads the value loaded by GetParametersAsync.
 */
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using System;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping
{

	public class GroupMembershipBase : PcsParameter<byte[]>
	{
		public const int PackageSize = 16;

		/// <summary>
		/// Takes the last character of the enum member name as the parameter name, so
		/// GroupMembership2 becomes "2".
		/// </summary>
		private static string GetGroupMembershipId(ConnectedDevicesInfoPropertyIds groupMembershipId)
		{
			var groupMemershipIdString = Enum.GetName(typeof(ConnectedDevicesInfoPropertyIds), groupMembershipId);
			return groupMemershipIdString.Substring(groupMemershipIdString.Length - 1);
		}

		public GroupMembershipBase(IPcsParameterHandler parameterHandler, ConnectedDevicesInfoPropertyIds groupMembershipId)
			: base(new ParameterMetaData(TopicIds.ConnectedDevicesInfo, (byte)groupMembershipId, PropertyType.Medium, GetGroupMembershipId(groupMembershipId), StopConditions.None, 8), parameterHandler, new byte[PackageSize])
		{
		}

		public async Task<(bool success, byte[] parameters)> GetParametersAsync(bool forceLoad = false)
		{
			(bool success, byte[] res) = await GetAsync(forceLoad);
			return (success, res);
		}

		public GroupIdType GetGroupId(int index)
		{
			if (index >= PackageSize * 4)
			{
				throw new ArgumentOutOfRangeException();
			}

			// An even index reads the low nibble and an odd index the high nibble. For example,
			// index 5 reads byte 2 shifted right by 4.
			int groupMembershipIndex = index / 2;
			int groupIdShift = (index % 2) * 4;
			var groupId = (Data[groupMembershipIndex] >> groupIdShift) & 0x0F;
			// Nibble values 5–15 throw. Values 0–4 are cast directly to GroupIdType.
			if (groupId >= 5)
			{
				throw new IndexOutOfRangeException();
			}
			return (GroupIdType)groupId;
		}
	}
}
