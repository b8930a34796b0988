/*
 * Holds a fixed table of eleven push-button presets, each keyed by an IpbFunctionSets value and
 * giving four channels, A to D, their Sp, Lp and Dp command pairs plus a target group bit mask.
 * The two LoadIpbFunctionSet overloads look a preset up by key: one copies its values into an
 * existing configuration, and the other hands back the table entry itself. GetIpbFunctionSet works
 * the other way. It scans the table in order for the first preset whose channels match a
 * configuration and falls back to Customized. Customized has no table entry of its own: loading it
 * yields OnOffDimStartStopLr, and reading reports it only when no preset matches.
 */
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.InputDevice;
using System.Collections.Generic;
using System.Linq;

namespace Syrovio.Bt.Core.Utils.MultiPushButton
{
    /// <summary>
    /// Ipb Utils.
    /// </summary>
    public static class IpbUtils
    {
        /// <summary>
        /// Overwrites the Sp, Lp and Dp pairs and the group mask of all four channels of ipbConf
        /// with the chosen preset's values, then returns the same instance, so a caller may chain
        /// the call or ignore the result. For a key with no preset it returns null and leaves
        /// ipbConf as it was. ipbConf and each of its four channels must be non-null, because their
        /// properties are assigned directly. No other member of ipbConf is touched.
        /// </summary>
        public static InpDevIpbConfiguration LoadIpbFunctionSet(this InpDevIpbConfiguration ipbConf, IpbFunctionSets functionSets)
        {
            // Customized has no entry in the table, so it is replaced by OnOffDimStartStopLr. As a
            // result, loading Customized and then calling GetIpbFunctionSet reports
            // OnOffDimStartStopLr rather than Customized whenever channels C and D also compare
            // equal.
            if (functionSets == IpbFunctionSets.Customized)
            {
                functionSets = IpbFunctionSets.OnOffDimStartStopLr;
            }

            // Any guards First, which would throw InvalidOperationException for a key that has no
            // entry. An enum value outside the eleven keys in the table therefore takes the null
            // branch instead. Each key appears exactly once in the table, so First finds the only
            // match.
            if (IpbFunctionSetsConfList.Any(x => x.FunctionSet == functionSets))
            {
                // First returns the table's own object. This overload only reads its values, so
                // the table is left unchanged.
                IpbFunctionalSet selectedFunSet = IpbFunctionSetsConfList.First(x => x.FunctionSet == functionSets);
                // Each channel is filled field by field instead of replacing the channel object,
                // so ipbConf keeps its own channel instances and never holds the table's channel
                // objects.
                ipbConf.ChannelA.CommandExtendedSp = selectedFunSet.ChannelA.CommandExtendedSp;
                ipbConf.ChannelA.CommandExtendedLp = selectedFunSet.ChannelA.CommandExtendedLp;
                ipbConf.ChannelA.CommandExtendedDp = selectedFunSet.ChannelA.CommandExtendedDp;
                // The mask is copied together with the commands. Loading OnOffDimGp3, for example,
                // sets channel A's mask to 0x0004, which is bit 2 only, whatever it held before.
                ipbConf.ChannelA.TargetGroupBitMask = selectedFunSet.ChannelA.TargetGroupBitMask;

                // Channel B's preset values differ from channel A's in every preset, so B needs
                // its own copy and cannot reuse A's.
                ipbConf.ChannelB.CommandExtendedSp = selectedFunSet.ChannelB.CommandExtendedSp;
                ipbConf.ChannelB.CommandExtendedLp = selectedFunSet.ChannelB.CommandExtendedLp;
                ipbConf.ChannelB.CommandExtendedDp = selectedFunSet.ChannelB.CommandExtendedDp;
                ipbConf.ChannelB.TargetGroupBitMask = selectedFunSet.ChannelB.TargetGroupBitMask;

                // Channels C and D are disabled with mask 0x0000 in every preset, so these
                // assignments clear whatever those channels held before.
                ipbConf.ChannelC.CommandExtendedSp = selectedFunSet.ChannelC.CommandExtendedSp;
                ipbConf.ChannelC.CommandExtendedLp = selectedFunSet.ChannelC.CommandExtendedLp;
                ipbConf.ChannelC.CommandExtendedDp = selectedFunSet.ChannelC.CommandExtendedDp;
                ipbConf.ChannelC.TargetGroupBitMask = selectedFunSet.ChannelC.TargetGroupBitMask;

                ipbConf.ChannelD.CommandExtendedSp = selectedFunSet.ChannelD.CommandExtendedSp;
                ipbConf.ChannelD.CommandExtendedLp = selectedFunSet.ChannelD.CommandExtendedLp;
                ipbConf.ChannelD.CommandExtendedDp = selectedFunSet.ChannelD.CommandExtendedDp;
                ipbConf.ChannelD.TargetGroupBitMask = selectedFunSet.ChannelD.TargetGroupBitMask;

                return ipbConf;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the shared table entry itself, not a copy, or null for a key with no entry. A
        /// caller that changes the returned channels therefore alters that preset for every later
        /// load and for GetIpbFunctionSet matching. The extension overload above gives an editable
        /// configuration instead.
        /// </summary>
        public static IpbFunctionalSet LoadIpbFunctionSet(IpbFunctionSets functionSets)
        {
            // Uses the same Customized-to-OnOffDimStartStopLr mapping as the extension overload,
            // so both overloads resolve every key to the same preset.
            if (functionSets == IpbFunctionSets.Customized)
            {
                functionSets = IpbFunctionSets.OnOffDimStartStopLr;
            }

            // The same Any-then-First pair as above turns an unknown key into null rather than an
            // exception.
            if (IpbFunctionSetsConfList.Any(x => x.FunctionSet == functionSets))
            {
                IpbFunctionalSet selectedFunSet = IpbFunctionSetsConfList.First(x => x.FunctionSet == functionSets);
                return selectedFunSet;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Eleven presets, one per key. Every command pair has 0x00 as its second item, and
        /// channels C and D are always disabled with mask 0x0000. List order decides which key
        /// GetIpbFunctionSet reports when two entries could match one configuration. No two current
        /// entries have equal A and B channels, but a new entry must differ from every earlier one
        /// on A or B, or it can never be reported. readonly only stops the field from being
        /// reassigned; the list and its entries stay mutable.
        /// </summary>
        private static readonly List<IpbFunctionalSet> IpbFunctionSetsConfList = new List<IpbFunctionalSet>()
        {
            new IpbFunctionalSet()
            {
                // Across presets, 0xFFFF sets all sixteen group bits, while 0x0001, 0x0002, 0x0004
                // and 0x0008 each set a single bit, 0 to 3. Channel B is ScenesToggle on Sp and CT
                // on Lp with the same mask as A in most sets. It is disabled with mask 0 in
                // SceneToggle. In the two G1G2 sets it is Toggle/Dim on bit 1, while A uses bit 0.
                FunctionSet = IpbFunctionSets.On,
                ChannelA = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.SwitchOn, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0xFFFF),
                ChannelB = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.ScenesToggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.CT, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0xFFFF),
                ChannelC = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
                ChannelD = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
            },
            new IpbFunctionalSet()
            {
                FunctionSet = IpbFunctionSets.OnOff,
                ChannelA = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Toggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0xFFFF),
                ChannelB = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.ScenesToggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.CT, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0xFFFF),
                ChannelC = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
                ChannelD = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
            },
            new IpbFunctionalSet()
            {
                FunctionSet = IpbFunctionSets.OnOffDim,
                ChannelA = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Toggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.Dim, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0xFFFF),
                ChannelB = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.ScenesToggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.CT, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0xFFFF),
                ChannelC = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
                ChannelD = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
            },
            new IpbFunctionalSet()
            {
                FunctionSet = IpbFunctionSets.OnOffDimStartStopLr,
                ChannelA = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Toggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.Dim, 0x00),
                    commandExtendedDp: (PbCommandsDp.StartStopLR, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0xFFFF),
                ChannelB = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.ScenesToggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.CT, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0xFFFF),
                ChannelC = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
                ChannelD = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
            },
            new IpbFunctionalSet()
            {
                FunctionSet = IpbFunctionSets.OnOffDimStartStopLrGp1,
                ChannelA = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Toggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.Dim, 0x00),
                    commandExtendedDp: (PbCommandsDp.StartStopLR, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0001),
                ChannelB = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.ScenesToggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.CT, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0001),
                ChannelC = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
                ChannelD = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
            },
            new IpbFunctionalSet()
            {
                FunctionSet = IpbFunctionSets.OnOffDimGp2,
                ChannelA = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Toggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.Dim, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0002),
                ChannelB = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.ScenesToggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.CT, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0002),
                ChannelC = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
                ChannelD = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
            },
            new IpbFunctionalSet()
            {
                FunctionSet = IpbFunctionSets.OnOffDimGp3,
                ChannelA = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Toggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.Dim, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0004),
                ChannelB = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.ScenesToggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.CT, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0004),
                ChannelC = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
                ChannelD = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
            },
            new IpbFunctionalSet()
            {
                FunctionSet = IpbFunctionSets.OnOffDimGp4,
                ChannelA = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Toggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.Dim, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0008),
                ChannelB = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.ScenesToggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.CT, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0008),
                ChannelC = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
                ChannelD = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
            },
            new IpbFunctionalSet()
            {
                FunctionSet = IpbFunctionSets.SceneToggle,
                ChannelA = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.ScenesToggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0xFFFF),
                ChannelB = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
                ChannelC = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
                ChannelD = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
            },
            new IpbFunctionalSet()
            {
                FunctionSet = IpbFunctionSets.OnOffDimG1G2,
                ChannelA = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Toggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.Dim, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0001),
                ChannelB = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Toggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.Dim, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0002),
                ChannelC = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
                ChannelD = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
            },
            new IpbFunctionalSet()
            {
                FunctionSet = IpbFunctionSets.OnOffDimG1G2withStartStopLr,
                ChannelA = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Toggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.Dim, 0x00),
                    commandExtendedDp: (PbCommandsDp.StartStopLR, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0001),
                ChannelB = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Toggle, 0x00),
                    commandExtendedLp: (PbCommandsLp.Dim, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0002),
                ChannelC = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
                ChannelD = new PbConfigurationBase(
                    commandExtendedSp: (PbCommandsSp.Disabled, 0x00),
                    commandExtendedLp: (PbCommandsLp.Disabled, 0x00),
                    commandExtendedDp: (PbCommandsDp.Disabled, 0x00),
                    targetGroupBitMask: (TargetGroups16Flags)0x0000),
            }
        };

        /// <summary>
        /// Returns the key of the first preset, in table order, whose four channels match
        /// ipbConfiguration, or Customized when none does. Channels A and B are compared on all
        /// seven values, so any difference fails that preset. This includes a non-zero second item
        /// in a command pair, since every preset uses 0x00 there. ipbConfiguration and its channels
        /// A and B must be non-null, because they are dereferenced directly.
        /// </summary>
        public static IpbFunctionSets GetIpbFunctionSet(this InpDevIpbConfiguration ipbConfiguration)
        {
            // These are declared outside the loop but assigned afresh on every pass, so no result
            // carries over from one preset to the next.
            bool channelAequal;
            bool channelBequal;

            // Worked example: channel A is Toggle/Dim/Disabled with mask 0x0002, and channel B is
            // ScenesToggle/CT/Disabled with mask 0x0002. On fails on A's Sp and OnOff on A's Lp.
            // OnOffDim fails on A's mask (0xFFFF), and OnOffDimStartStopLr and
            // OnOffDimStartStopLrGp1 fail on A's Dp. OnOffDimGp2 then matches A and B and is
            // returned if C and D also pass.
            foreach (IpbFunctionalSet item in IpbFunctionSetsConfList)
            {
                // && stops at the first mismatch. For a channel A whose Sp is Toggle, the On
                // preset fails on the very first comparison, because its Sp is SwitchOn.
                channelAequal = ipbConfiguration.ChannelA.CommandExtendedSp.Item1 == item.ChannelA.CommandExtendedSp.Item1 &&
                    ipbConfiguration.ChannelA.CommandExtendedSp.Item2 == item.ChannelA.CommandExtendedSp.Item2 &&
                    ipbConfiguration.ChannelA.CommandExtendedLp.Item1 == item.ChannelA.CommandExtendedLp.Item1 &&
                    ipbConfiguration.ChannelA.CommandExtendedLp.Item2 == item.ChannelA.CommandExtendedLp.Item2 &&
                    ipbConfiguration.ChannelA.CommandExtendedDp.Item1 == item.ChannelA.CommandExtendedDp.Item1 &&
                    ipbConfiguration.ChannelA.CommandExtendedDp.Item2 == item.ChannelA.CommandExtendedDp.Item2 &&
                    ipbConfiguration.ChannelA.TargetGroupBitMask == item.ChannelA.TargetGroupBitMask;

                // Channel B is evaluated even when A has already failed; only the combined check
                // below decides the match.
                channelBequal = ipbConfiguration.ChannelB.CommandExtendedSp.Item1 == item.ChannelB.CommandExtendedSp.Item1 &&
                    ipbConfiguration.ChannelB.CommandExtendedSp.Item2 == item.ChannelB.CommandExtendedSp.Item2 &&
                    ipbConfiguration.ChannelB.CommandExtendedLp.Item1 == item.ChannelB.CommandExtendedLp.Item1 &&
                    ipbConfiguration.ChannelB.CommandExtendedLp.Item2 == item.ChannelB.CommandExtendedLp.Item2 &&
                    ipbConfiguration.ChannelB.CommandExtendedDp.Item1 == item.ChannelB.CommandExtendedDp.Item1 &&
                    ipbConfiguration.ChannelB.CommandExtendedDp.Item2 == item.ChannelB.CommandExtendedDp.Item2 &&
                    ipbConfiguration.ChannelB.TargetGroupBitMask == item.ChannelB.TargetGroupBitMask;

                // the preset's PbConfigurationBase.Equals compares the same commands and groups (not the position)
                bool channelCequal = item.ChannelC.Equals(ipbConfiguration.ChannelC);

                // Equals is called on the preset's channel, which is never null here. For channels
                // C and D, the outcome therefore rests on PbConfigurationBase.Equals rather than
                // on the field-by-field rule used for A and B.
                bool channelDequal = item.ChannelD.Equals(ipbConfiguration.ChannelD);

                // All four channels must match; a preset whose A and B match but whose C or D
                // differ is skipped.
                if (channelAequal && channelBequal && channelCequal && channelDequal)
                {
                    return item.FunctionSet;
                }
            }
            // Reached only after all eleven presets fail. Customized is therefore also returned
            // for a configuration that a load produced but that was edited afterwards on any
            // compared value.
            return IpbFunctionSets.Customized;
        }
    }
}
