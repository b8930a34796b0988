/*
 * One push button channel configuration with a position, exposing its 16-bit target mask either as
 * 4-group flags or as 16-group flags.
 */
using System;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Models.InputDevice
{
    public class PbConfiguration : PbConfigurationBase
    {
        public byte Position { get; set; }

        public TargetGroupsFlags TargetGp4
        {
            // Keeps only the low four bits; for example, mask 0x0013 gives 0x3.
            get => (TargetGroupsFlags) (this.TargetGroupBitMask & 0b0000000000001111);
        }


        public TargetGroups16Flags TargetGp16
        {
            get => (TargetGroups16Flags) TargetGroupBitMask;
        }

        /// <summary>
        /// Hides the base Clone with new and copies Position along with the three commands and the
        /// mask.
        /// </summary>
        public new PbConfiguration Clone()
        {
            var clone = new PbConfiguration
            {
                Position = this.Position,
                CommandExtendedSp = this.CommandExtendedSp,
                CommandExtendedLp = this.CommandExtendedLp,
                CommandExtendedDp = this.CommandExtendedDp,
                TargetGroupBitMask = this.TargetGroupBitMask
            };
            return clone;
        }

        /// <summary>
        /// base.Equals already compares the commands and the mask, so this adds only the Position
        /// check.
        /// </summary>
        public override bool Equals(object obj)
        {
            var val = obj as PbConfiguration;
            if (val == null) return false;
            if (!base.Equals(obj)) return false;
            if (val.Position != this.Position) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
