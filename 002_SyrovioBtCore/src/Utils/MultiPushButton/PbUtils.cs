/*
 * Copies the push-button settings of channels A to D from one MultiPbConfiguration into another,
 * field by field.
 */
using Syrovio.Bt.Core.Models.InputDevice;

namespace Syrovio.Bt.Core.Utils.MultiPushButton
{
    public static class PbUtils
    {
        /// <summary>
        /// Assigns each channel's CommandExtendedSp, CommandExtendedLp, CommandExtendedDp and
        /// TargetGroupBitMask. The destination's channel objects must already exist, because they
        /// are written into rather than replaced. Any other members of the destination keep their
        /// current values.
        /// </summary>
        public static void CopyToPbConfiguration(this MultiPbConfiguration pbcConfSource, MultiPbConfiguration pbcConfDest)
        {
            pbcConfDest.ChannelA.CommandExtendedSp = pbcConfSource.ChannelA.CommandExtendedSp;
            pbcConfDest.ChannelA.CommandExtendedLp = pbcConfSource.ChannelA.CommandExtendedLp;
            pbcConfDest.ChannelA.CommandExtendedDp = pbcConfSource.ChannelA.CommandExtendedDp;
            pbcConfDest.ChannelA.TargetGroupBitMask = pbcConfSource.ChannelA.TargetGroupBitMask;
            pbcConfDest.ChannelB.CommandExtendedSp = pbcConfSource.ChannelB.CommandExtendedSp;
            pbcConfDest.ChannelB.CommandExtendedLp = pbcConfSource.ChannelB.CommandExtendedLp;
            pbcConfDest.ChannelB.CommandExtendedDp = pbcConfSource.ChannelB.CommandExtendedDp;
            pbcConfDest.ChannelB.TargetGroupBitMask = pbcConfSource.ChannelB.TargetGroupBitMask;
            pbcConfDest.ChannelC.CommandExtendedSp = pbcConfSource.ChannelC.CommandExtendedSp;
            pbcConfDest.ChannelC.CommandExtendedLp = pbcConfSource.ChannelC.CommandExtendedLp;
            pbcConfDest.ChannelC.CommandExtendedDp = pbcConfSource.ChannelC.CommandExtendedDp;
            pbcConfDest.ChannelC.TargetGroupBitMask = pbcConfSource.ChannelC.TargetGroupBitMask;
            pbcConfDest.ChannelD.CommandExtendedSp = pbcConfSource.ChannelD.CommandExtendedSp;
            pbcConfDest.ChannelD.CommandExtendedLp = pbcConfSource.ChannelD.CommandExtendedLp;
            pbcConfDest.ChannelD.CommandExtendedDp = pbcConfSource.ChannelD.CommandExtendedDp;
            pbcConfDest.ChannelD.TargetGroupBitMask = pbcConfSource.ChannelD.TargetGroupBitMask;
        }
    }
}
