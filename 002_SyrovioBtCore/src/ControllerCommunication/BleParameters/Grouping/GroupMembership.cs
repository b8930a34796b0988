/*
 * Resolves group ids for up to 64 devices across two GroupMembershipBase messages of 32 devices
 * each. The first constructor builds the two messages from GroupMembership1 and GroupMembership2.
 * The second takes two prebuilt instances. GroupMembershipUpdateAsync loads them in list order,
 * and GetGroupId picks the message and the local index within it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping
{
	public class GroupMembership
	{
		private List<GroupMembershipBase> _groupMembershipBases;
		private const int DevicesPerGroupMembershipMsg = 32;

		public GroupMembership(IPcsParameterHandler parameterHandler)
		{
			_groupMembershipBases = new List<GroupMembershipBase>()
			{
				new GroupMembershipBase(parameterHandler, ConnectedDevicesInfoPropertyIds.GroupMembership1),
				new GroupMembershipBase(parameterHandler, ConnectedDevicesInfoPropertyIds.GroupMembership2)
			};
		}

		public GroupMembership(GroupMembershipBase _groupMembershipBase1, GroupMembershipBase _groupMembershipBase2)
		{
			_groupMembershipBases = new List<GroupMembershipBase>()
			{
				_groupMembershipBase1,
				_groupMembershipBase2
			};
		}

		public GroupIdType GetGroupId(int deviceId)
		{
			int groupMembershipIndex = deviceId / DevicesPerGroupMembershipMsg;
			// Ids 64 and above throw here. For example, deviceId 45 gives message 45 / 32 = 1 and
			// local index 45 − 32 = 13.
			if (deviceId >= 2 * DevicesPerGroupMembershipMsg)
			{
				throw new ArgumentOutOfRangeException();
			}
			return _groupMembershipBases[groupMembershipIndex].GetGroupId(deviceId - (groupMembershipIndex * DevicesPerGroupMembershipMsg));
		}

		public async Task GroupMembershipUpdateAsync(bool forceLoad = false)
		{
			foreach (var groupMembershipBase in _groupMembershipBases)
			{
				await groupMembershipBase.GetParametersAsync(forceLoad);
			}
		}
	}
}
