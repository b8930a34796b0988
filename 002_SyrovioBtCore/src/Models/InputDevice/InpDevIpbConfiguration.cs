/*
 * A multi push button configuration whose function set is computed by IpbUtils from this instance.
 * It adds a deep Clone and a conversion to the serializable IpbFunctionalSet. The conversion
 * copies each of the four channels into a fresh PbConfigurationBase and casts the computed
 * function set to IpbFunctionSets, so the result shares no channel objects with this instance.
 */
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils.MultiPushButton;

namespace Syrovio.Bt.Core.Models.InputDevice
{
    public class InpDevIpbConfiguration : MultiPbConfiguration
    {
        /// <summary>
        /// Recomputed on every read; the returned object must unbox to IpbFunctionSets, or the cast
        /// in ConvertToIpbFunctionalSet throws InvalidCastException.
        /// </summary>
        public override object FunctionSet =>
            IpbUtils.GetIpbFunctionSet(this);

        public InpDevIpbConfiguration() : base()
        { }

        public InpDevIpbConfiguration(byte id) : base(id)
        { }

        /// <summary>
        /// Copies Id and a clone of each of the four channels, so the copy's channels are separate
        /// objects; a null channel throws NullReferenceException.
        /// </summary>
        public InpDevIpbConfiguration Clone()
        {
            var clone = new InpDevIpbConfiguration
            {
                Id = this.Id,
                ChannelA = this.ChannelA.Clone(),
                ChannelB = this.ChannelB.Clone(),
                ChannelC = this.ChannelC.Clone(),
                ChannelD = this.ChannelD.Clone()
            };
            return clone;
        }

        /// <summary>
        /// Each channel keeps only its Sp, Lp and Dp command tuples and TargetGroupBitMask; any
        /// other data on the source channels is not carried over.
        /// </summary>
        public IpbFunctionalSet ConvertToIpbFunctionalSet()
        {
            var result = new IpbFunctionalSet
            {
                FunctionSet = (IpbFunctionSets)this.FunctionSet,
                ChannelA = new PbConfigurationBase
                {
                    CommandExtendedDp = this.ChannelA.CommandExtendedDp,
                    CommandExtendedLp = this.ChannelA.CommandExtendedLp,
                    CommandExtendedSp = this.ChannelA.CommandExtendedSp,
                    TargetGroupBitMask = this.ChannelA.TargetGroupBitMask
                },
                ChannelB = new PbConfigurationBase
                {
                    CommandExtendedDp = this.ChannelB.CommandExtendedDp,
                    CommandExtendedLp = this.ChannelB.CommandExtendedLp,
                    CommandExtendedSp = this.ChannelB.CommandExtendedSp,
                    TargetGroupBitMask = this.ChannelB.TargetGroupBitMask
                },
                ChannelC = new PbConfigurationBase
                {
                    CommandExtendedDp = this.ChannelC.CommandExtendedDp,
                    CommandExtendedLp = this.ChannelC.CommandExtendedLp,
                    CommandExtendedSp = this.ChannelC.CommandExtendedSp,
                    TargetGroupBitMask = this.ChannelC.TargetGroupBitMask
                },
                ChannelD = new PbConfigurationBase
                {
                    CommandExtendedDp = this.ChannelD.CommandExtendedDp,
                    CommandExtendedLp = this.ChannelD.CommandExtendedLp,
                    CommandExtendedSp = this.ChannelD.CommandExtendedSp,
                    TargetGroupBitMask = this.ChannelD.TargetGroupBitMask
                }
            };
            return result;
        }
    }
}
