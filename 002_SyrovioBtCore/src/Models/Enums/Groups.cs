namespace Syrovio.Bt.Core.Models.Enums
{
    public static class Groups
    {
        /// <summary>
        /// The light groups of a push-button target mask (as <see cref="TargetGroups16Flags"/>).
        /// </summary>
        public enum SyrovioGroupNumber : ushort
        {
            None = TargetGroups16Flags.GroupNone,
            SyrovioGroup1 = TargetGroups16Flags.Group01,
            SyrovioGroup2 = TargetGroups16Flags.Group02,
            SyrovioGroup3 = TargetGroups16Flags.Group03,
            SyrovioGroup4 = TargetGroups16Flags.Group04,
            SyrovioGroupAll = TargetGroups16Flags.GroupAll
        }
    }
}
