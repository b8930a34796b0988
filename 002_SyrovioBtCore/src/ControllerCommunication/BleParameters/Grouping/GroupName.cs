/*
 * Builds one group's name from two GroupNameBase parameters with consecutive property ids. Each
 * holds 16 bytes, so a full name is 32 bytes of UTF-16, which is 16 characters. Name joins the two
 * decoded halves and strips NULs. Reading and writing act only for GroupId1 through GroupId4.
 * Writing also requires the IsAdminApp flag and sends the halves in order.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping
{
	using global::Syrovio.Bt.Core.Models.Enums;
	using System.Collections.Generic;
	using System.Text;
	using System.Threading.Tasks;

	public class GroupName
	{
		public const int PackageSize = 16;

		private ConnectedDevicesInfoPropertyIds _groupPropIdName;
		private List<GroupNameBase> GroupNames;
		public GroupIdType GroupId
		{
			get
			{
				// The group number is derived from the first property id as (id − 11) / 2 + 1. For
				// example, id 15 gives 4 / 2 + 1 = 3.
				return (GroupIdType)(1 + ((byte)((byte)_groupPropIdName - 11) / 2));
			}
		}
		public string Name
		{
			get
			{
				return (GroupNames[0].Name + GroupNames[1].Name).Trim('\0');
			}
		}

		public GroupName(IParameterFactory parameterFactory, ConnectedDevicesInfoPropertyIds groupPropIdName)
		{
			_groupPropIdName = groupPropIdName;
			GroupNames = new List<GroupNameBase>();
			GroupNames.Add(parameterFactory.CreateGroupName(_groupPropIdName));
			// The second half of the name is always the next property id after the first.
			GroupNames.Add(parameterFactory.CreateGroupName((ConnectedDevicesInfoPropertyIds)((byte)(_groupPropIdName) + 1)));
		}

		public async Task GetGroupNameFromController(GroupIdType gpIdType, bool forceLoad = false)
		{
			if ((GroupIdType.GroupId1 <= gpIdType) && (GroupIdType.GroupId4 >= gpIdType))
			{
				foreach (var groupName in GroupNames)
				{
					await groupName.GetGroupNameAsync(forceLoad);
				}
			}
		}

		public async Task<bool> SetGroupName(GroupIdType gpIdType, string name)
		{
			bool isSuccess = false;
			if ((GroupIdType.GroupId1 <= gpIdType) && (GroupIdType.GroupId4 >= gpIdType) && Syrovio.IsAdminApp)
			{
				// Encoding.Unicode uses two bytes per character. "Hall" therefore fills 8 bytes
				// and is padded with 24 zeros, and anything past 16 characters is cut off.
				byte[] nameByteArray = new byte[PackageSize * 2];
				byte[] nameToByteArray = Encoding.Unicode.GetBytes(name);
				for (int i = 0; i < nameByteArray.Length; i++)
				{
					if (i < nameToByteArray.Length)
					{
						nameByteArray[i] = nameToByteArray[i];
					}
					else
					{
						nameByteArray[i] = (byte)0;
					}
				}
				// The second half is sent only if the first write succeeded. If the second write
				// fails, the first half stays written and the method returns false.
				bool isFirstSet = await GroupNames[0].SetGroupNameAsync(Utils.Utils.SubArray(nameByteArray, 0, PackageSize));
				if (isFirstSet)
				{
					isFirstSet = await GroupNames[1].SetGroupNameAsync(Utils.Utils.SubArray(nameByteArray, PackageSize, PackageSize));
				}
				isSuccess = isFirstSet;
			}
			return isSuccess;
		}
	}
}
