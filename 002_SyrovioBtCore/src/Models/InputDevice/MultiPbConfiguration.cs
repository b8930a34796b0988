/*
 * Holds the settings of a four-channel push-button input device: one PbConfiguration per channel
 * plus an identifier. The base type reports no function set. InpDevPbcConfiguration derives one
 * from its own channel settings on every read. Both types offer Clone, but the derived one hides
 * the base method rather than overriding it, so the copy you get depends on the static type of the
 * reference it is called through.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.Utils.MultiPushButton;

namespace Syrovio.Bt.Core.Models.InputDevice
{
    public class MultiPbConfiguration
    {
        /// <summary>
        /// Gets the function set (object) inheritance
        /// </summary>
        public virtual object FunctionSet => null;

        public byte Id { get; set; }

        public PbConfiguration ChannelA { get; set; }
        public PbConfiguration ChannelB { get; set; }
        public PbConfiguration ChannelC { get; set; }
        public PbConfiguration ChannelD { get; set; }

        /// <summary>
        /// Every channel starts as a fresh PbConfiguration, so the Channel properties are non-null
        /// after construction unless reassigned.
        /// </summary>
        public MultiPbConfiguration()
        {
            ChannelA = new PbConfiguration();
            ChannelB = new PbConfiguration();
            ChannelC = new PbConfiguration();
            ChannelD = new PbConfiguration();
        }

        public MultiPbConfiguration(byte id) : this()
        {
            Id = id;
        }

        public MultiPbConfiguration Clone()
        {
            // The nested initializers assign onto the channels created by the parameterless
            // constructor, copying five properties per channel; the copy shares no channel object
            // with the source.
            return new MultiPbConfiguration
            {
                Id = Id,
                ChannelA =
                {
                    Position = ChannelA.Position,
                    CommandExtendedSp = ChannelA.CommandExtendedSp,
                    CommandExtendedLp = ChannelA.CommandExtendedLp,
                    CommandExtendedDp = ChannelA.CommandExtendedDp,
                    TargetGroupBitMask = ChannelA.TargetGroupBitMask
                },
                ChannelB =
                {
                    Position = ChannelB.Position,
                    CommandExtendedSp = ChannelB.CommandExtendedSp,
                    CommandExtendedLp = ChannelB.CommandExtendedLp,
                    CommandExtendedDp = ChannelB.CommandExtendedDp,
                    TargetGroupBitMask = ChannelB.TargetGroupBitMask
                },
                ChannelC =
                {
                    Position = ChannelC.Position,
                    CommandExtendedSp = ChannelC.CommandExtendedSp,
                    CommandExtendedLp = ChannelC.CommandExtendedLp,
                    CommandExtendedDp = ChannelC.CommandExtendedDp,
                    TargetGroupBitMask = ChannelC.TargetGroupBitMask
                },
                ChannelD =
                {
                    Position = ChannelD.Position,
                    CommandExtendedSp = ChannelD.CommandExtendedSp,
                    CommandExtendedLp = ChannelD.CommandExtendedLp,
                    CommandExtendedDp = ChannelD.CommandExtendedDp,
                    TargetGroupBitMask = ChannelD.TargetGroupBitMask,
                }
            };
        }
    }

    public class InpDevPbcConfiguration : MultiPbConfiguration
    {
        /// <summary>
        /// Recomputed from this instance on each access, so it reflects later channel changes.
        /// </summary>
        public override object FunctionSet => PbcUtils.GetPbcFunctionSet(this);

        public InpDevPbcConfiguration() : base() { }

        public InpDevPbcConfiguration(byte id) : base(id) { }

        public new InpDevPbcConfiguration Clone()
        {
            // Replaces the constructor-made channels with the result of each channel's own Clone.
            return new InpDevPbcConfiguration
            {
                Id = Id,
                ChannelA = ChannelA.Clone(),
                ChannelB = ChannelB.Clone(),
                ChannelC = ChannelC.Clone(),
                ChannelD = ChannelD.Clone()
            };
        }
    }
}
