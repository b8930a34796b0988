/*
 * Group ids: 0 no group, 1 to 4 single groups, 5 invalid, 0xFF all groups.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum GroupIdType
    {
        NoGroup = 0,
        GroupId1 = 1,
        GroupId2 = 2,
        GroupId3 = 3,
        GroupId4 = 4,
        Invalid = 5,
        GroupIdAll = 0xff
    }
}
