/*
 * Packs push-button commands and their small parameters into single bytes and back, turns a
 * channel's short, long and double press settings into readable text, and maps a four-channel
 * button configuration to and from named presets. The byte helpers keep the command in the low
 * five bits and the parameter in the top three. The description methods build one text segment per
 * press action and fall back to an "unconfigured" string when every action is disabled. The preset
 * methods share one static list that is built lazily on first use. Loading a preset and then
 * identifying it returns the same preset name.
 */
using System.Collections.Generic;
using System.Linq;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.InputDevice;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Utils.MultiPushButton
{
    /// <summary>
    /// Stateless helpers plus one lazily built preset table; most methods are extension methods on
    /// enums, tuples, bytes or configuration objects.
    /// </summary>
    public static class PbcUtils
    {
        /// <summary>
        /// Preset table shared by GetPbcFunctionSet and LoadPbcFunctionSet. It stays null until one
        /// of them calls CreatePbcFunctionSetsConfList, and after that it is reused without being
        /// rebuilt.
        /// </summary>
        private static List<PbcFunctionalSet> PbcFunctionSetsConfList;

        /// <summary>
        /// The parameter is masked to three bits and shifted into bits 5 to 7, then ORed with the
        /// command value, which sits in the low bits. Example: a command value of 5 with parameter
        /// 2 gives 2 &lt;&lt; 5 = 0x40, and 0x40 | 5 = 0x45. A parameter of 9 keeps only 9 &amp; 7
        /// = 1, so only values 0 to 7 survive.
        /// </summary>
        public static byte CmdExtendedToByte(PbCommands cmd, byte parameter = 0)
        {
            return (byte)((byte)cmd | (byte)((parameter & 0x07) << 5));
        }

        /// <summary>
        /// The Sp, Lp and Dp overloads below all cast their enum to PbCommands, which keeps the
        /// numeric value, and then share CmdExtendedToByte, so each press type is packed in the
        /// same way.
        /// </summary>
        public static byte CmdExtToByte(this (PbCommandsSp cmd, byte par) cmdExtended)
        {
            return CmdExtendedToByte((PbCommands)cmdExtended.cmd, parameter: cmdExtended.par);
        }
        /// <summary>
        /// Encodes a bare command with parameter 0, so the top three bits of the result are clear.
        /// </summary>
        public static byte CmdToByte(this PbCommandsSp cmd)
        {
            return CmdExtendedToByte((PbCommands)cmd, parameter: 0);
        }
        public static byte CmdExtToByte(this (PbCommandsLp cmd, byte par) cmdExtended)
        {
            return CmdExtendedToByte((PbCommands)cmdExtended.cmd, parameter: cmdExtended.par);
        }
        public static byte CmdToByte(this PbCommandsLp cmd)
        {
            return CmdExtendedToByte((PbCommands)cmd, parameter: 0);
        }
        public static byte CmdExtToByte(this (PbCommandsDp cmd, byte par) cmdExtended)
        {
            return CmdExtendedToByte((PbCommands)cmdExtended.cmd, parameter: cmdExtended.par);
        }
        public static byte CmdToByte(this PbCommandsDp cmd)
        {
            return CmdExtendedToByte((PbCommands)cmd, parameter: 0);
        }

        /// <summary>
        /// Reverses CmdExtendedToByte. Bits 0 to 4 become the command and bits 5 to 7 become the
        /// parameter. Example: 0x45 gives 0x45 &amp; 0x1f = 5 and (0x45 &amp; 0xe0) &gt;&gt; 5 = 2.
        /// Any low five-bit value is cast to the enum, whether or not it is defined there.
        /// </summary>
        public static (PbCommands cmd, byte par) ByteToCmdExtended(this byte value)
        {
            var commandExtended = (cmd: (PbCommands)(value & 0x1f), par: (byte)((value & 0xe0) >> 5));
            return commandExtended;
        }

        /// <summary>
        /// Uses the same bit split as ByteToCmdExtended but types the command as a short-press
        /// command. The Lp and Dp variants below differ only in the enum they cast to.
        /// </summary>
        public static (PbCommandsSp cmd, byte par) ByteToCmdSpExtended(this byte value)
        {
            var commandExtended = (cmd: (PbCommandsSp)(value & 0x1f), par: (byte)((value & 0xe0) >> 5));
            return commandExtended;
        }
        public static (PbCommandsLp cmd, byte par) ByteToCmdLpExtended(this byte value)
        {
            var commandExtended = (cmd: (PbCommandsLp)(value & 0x1f), par: (byte)((value & 0xe0) >> 5));
            return commandExtended;
        }
        public static (PbCommandsDp cmd, byte par) ByteToCmdDpExtended(this byte value)
        {
            var commandExtended = (cmd: (PbCommandsDp)(value & 0x1f), par: (byte)((value & 0xe0) >> 5));
            return commandExtended;
        }

        /// <summary>
        /// Builds one segment in the form "&lt;action&gt;: &lt;command&gt;; ", with an optional
        /// trailing newline. Localized names come from AppResources, and a null resource becomes an
        /// empty name. The action text itself comes from Utils.ConvertPbActionToString.
        /// </summary>
        public static string PbCommandDescription(PbActions action, PbCommands command, byte commandParameter, bool shotVersion = false, bool lineFeed = false)
        {
            string commandName = "";
            switch (command)
            {
                // A disabled command returns an empty string for the whole segment, not just an
                // empty name. This lets callers detect a fully disabled channel by checking for an
                // empty result.
                case PbCommands.Disabled:
                    return "";
                case PbCommands.SwitchOn:
                    commandName = AppResources.PbCommand_SwitchOn ?? "";
                    break;
                case PbCommands.SwitchOff:
                    commandName = AppResources.PbCommand_SwitchOff ?? "";
                    break;
                case PbCommands.Toggle:
                    commandName = AppResources.PbCommand_Toggle ?? "";
                    break;
                case PbCommands.DimUp:
                    commandName = AppResources.PbCommand_DimUp ?? "";
                    break;
                case PbCommands.DimDown:
                    commandName = AppResources.PbCommand_DimDown ?? "";
                    break;
                case PbCommands.Dim:
                    commandName = AppResources.PbCommand_Dim ?? "";
                    break;
                case PbCommands.CtUp:
                    commandName = AppResources.PbCommand_CtUp ?? "";
                    break;
                case PbCommands.CtDown:
                    commandName = AppResources.PbCommand_CtDown ?? "";
                    break;
                case PbCommands.CT:
                    commandName = AppResources.PbCommand_CT ?? "";
                    break;
                case PbCommands.StartStopLR:
                    commandName = AppResources.PbCommand_StartStopLR ?? "";
                    break;
                case PbCommands.ToggleLrGroup:
                    commandName = AppResources.PbCommand_ToggleLrGroup ?? "";
                    break;
                case PbCommands.DimLrGroup:
                    commandName = AppResources.PbCommand_DimLrGroup ?? "";
                    break;
                case PbCommands.LrResume:
                    commandName = AppResources.PbCommand_LrResume ?? "";
                    break;
                // The scene parameter is zero-based, but the text is one-based. A stored parameter
                // of 0 is shown as scene 1, and 3 is shown as scene 4.
                case PbCommands.RecallSceneX:
                    commandName = string.Format(AppResources.PbCommand_RecallSceneX,commandParameter + 1) ?? "";
                    break;
                case PbCommands.StoreSceneX:
                    commandName = string.Format(AppResources.PbCommand_StoreSceneX,commandParameter + 1) ?? "";
                    break;
                case PbCommands.HclResume:
                    commandName = AppResources.PbCommand_HclResume ?? "";
                    break;
                case PbCommands.ScenesToggle:
                    commandName = AppResources.PbCommand_ScenesToggle ?? "";
                    break;
                // Any value not listed above, such as an undefined value produced by decoding a
                // byte, is described with the unknown-command text rather than causing an error.
                default:
                    commandName = AppResources.PbcCommand_Unknown ?? "";
                    break;
            }
            // The separator and newline are appended after every segment. A full channel
            // description therefore ends with "; ", or with "; " and a newline.
            return Utils.ConvertPbActionToString(action, shotVersion) 
                + ": " + commandName + "; " + (lineFeed ? "\n" : "");
        }

        /// <summary>
        /// Joins the short, long and double press segments in that fixed order. Each tuple's Item1
        /// is cast to PbCommands and Item2 is passed through as the parameter.
        /// </summary>
        public static string PbcChannelToDescription(this PbConfiguration inpDevPcbChConf, bool shotVersion = false, bool lineFeed = false)
        {
            var description = "";
            
            description += PbCommandDescription(PbActions.ShortPress, (PbCommands)inpDevPcbChConf.CommandExtendedSp.Item1,
                inpDevPcbChConf.CommandExtendedSp.Item2, shotVersion, lineFeed);
            description += PbCommandDescription(PbActions.LongPress, (PbCommands)inpDevPcbChConf.CommandExtendedLp.Item1,
                inpDevPcbChConf.CommandExtendedLp.Item2, shotVersion, lineFeed);
            description += PbCommandDescription(PbActions.DoublePress, (PbCommands)inpDevPcbChConf.CommandExtendedDp.Item1,
                inpDevPcbChConf.CommandExtendedDp.Item2, shotVersion, lineFeed);

            // The description is empty only when all three actions are Disabled, because every
            // other command produces at least the separator. In that case the localized
            // "unconfigured" text is used.
            if (description == string.Empty)
            {
                description = AppResources.PbcFunctionSet_Unconfigured ?? "";
            }

            return description;
        }

        /// <summary>
        /// Identifies which preset a configuration matches. The configuration must already have all
        /// four channels set, because every channel is read.
        /// </summary>
        public static PbcFunctionSets GetPbcFunctionSet(this InpDevPbcConfiguration pbcConfiguration)
        {
            // The table is built on the first call. Both lookup methods perform this check, so
            // either one can be called first.
            if (PbcFunctionSetsConfList == null)
            {
                CreatePbcFunctionSetsConfList();
            }
            foreach (var pfs in PbcFunctionSetsConfList)
            {
                // A match needs all 28 values to be equal: for each of channels A to D, the
                // command and parameter of the short, long and double press, plus the target group
                // mask. Changing even one scene parameter makes the configuration fall through to
                // Customized. The first matching entry in list order is returned.
                if (pbcConfiguration.ChannelA.CommandExtendedSp.Item1 == pfs.ChannelA.CommandExtendedSp.Item1 &&
                    pbcConfiguration.ChannelA.CommandExtendedSp.Item2 == pfs.ChannelA.CommandExtendedSp.Item2 &&
                    pbcConfiguration.ChannelA.CommandExtendedLp.Item1 == pfs.ChannelA.CommandExtendedLp.Item1 &&
                    pbcConfiguration.ChannelA.CommandExtendedLp.Item2 == pfs.ChannelA.CommandExtendedLp.Item2 &&
                    pbcConfiguration.ChannelA.CommandExtendedDp.Item1 == pfs.ChannelA.CommandExtendedDp.Item1 &&
                    pbcConfiguration.ChannelA.CommandExtendedDp.Item2 == pfs.ChannelA.CommandExtendedDp.Item2 &&
                    pbcConfiguration.ChannelA.TargetGroupBitMask == pfs.ChannelA.TargetGroupBitMask &&
                    pbcConfiguration.ChannelB.CommandExtendedSp.Item1 == pfs.ChannelB.CommandExtendedSp.Item1 &&
                    pbcConfiguration.ChannelB.CommandExtendedSp.Item2 == pfs.ChannelB.CommandExtendedSp.Item2 &&
                    pbcConfiguration.ChannelB.CommandExtendedLp.Item1 == pfs.ChannelB.CommandExtendedLp.Item1 &&
                    pbcConfiguration.ChannelB.CommandExtendedLp.Item2 == pfs.ChannelB.CommandExtendedLp.Item2 &&
                    pbcConfiguration.ChannelB.CommandExtendedDp.Item1 == pfs.ChannelB.CommandExtendedDp.Item1 &&
                    pbcConfiguration.ChannelB.CommandExtendedDp.Item2 == pfs.ChannelB.CommandExtendedDp.Item2 &&
                    pbcConfiguration.ChannelB.TargetGroupBitMask == pfs.ChannelB.TargetGroupBitMask &&
                    pbcConfiguration.ChannelC.CommandExtendedSp.Item1 == pfs.ChannelC.CommandExtendedSp.Item1 &&
                    pbcConfiguration.ChannelC.CommandExtendedSp.Item2 == pfs.ChannelC.CommandExtendedSp.Item2 &&
                    pbcConfiguration.ChannelC.CommandExtendedLp.Item1 == pfs.ChannelC.CommandExtendedLp.Item1 &&
                    pbcConfiguration.ChannelC.CommandExtendedLp.Item2 == pfs.ChannelC.CommandExtendedLp.Item2 &&
                    pbcConfiguration.ChannelC.CommandExtendedDp.Item1 == pfs.ChannelC.CommandExtendedDp.Item1 &&
                    pbcConfiguration.ChannelC.CommandExtendedDp.Item2 == pfs.ChannelC.CommandExtendedDp.Item2 &&
                    pbcConfiguration.ChannelC.TargetGroupBitMask == pfs.ChannelC.TargetGroupBitMask &&
                    pbcConfiguration.ChannelD.CommandExtendedSp.Item1 == pfs.ChannelD.CommandExtendedSp.Item1 &&
                    pbcConfiguration.ChannelD.CommandExtendedSp.Item2 == pfs.ChannelD.CommandExtendedSp.Item2 &&
                    pbcConfiguration.ChannelD.CommandExtendedLp.Item1 == pfs.ChannelD.CommandExtendedLp.Item1 &&
                    pbcConfiguration.ChannelD.CommandExtendedLp.Item2 == pfs.ChannelD.CommandExtendedLp.Item2 &&
                    pbcConfiguration.ChannelD.CommandExtendedDp.Item1 == pfs.ChannelD.CommandExtendedDp.Item1 &&
                    pbcConfiguration.ChannelD.CommandExtendedDp.Item2 == pfs.ChannelD.CommandExtendedDp.Item2 &&
                    pbcConfiguration.ChannelD.TargetGroupBitMask == pfs.ChannelD.TargetGroupBitMask)
                {
                    return pfs.FunctionSet;
                }
            }

            // Any configuration that matches no table entry is reported as Customized. No preset
            // in the table carries that value, so it only comes from this fallback.
            return PbcFunctionSets.Customized;
        }

        /// <summary>
        /// Overwrites the given configuration in place with a preset's four channels and returns
        /// the same object, not a new one. The channel objects on pbcConf must already exist,
        /// because only their members are assigned.
        /// </summary>
        public static InpDevPbcConfiguration LoadPbcFunctionSet(this InpDevPbcConfiguration pbcConf, PbcFunctionSets functionSets)
        {
            if (PbcFunctionSetsConfList == null)
            {
                CreatePbcFunctionSetsConfList();
            }

            // Unknown and Customized have no table entry of their own, so requesting either of
            // them loads the Default preset instead.
            if (functionSets == PbcFunctionSets.Unknown || functionSets == PbcFunctionSets.Customized)
            {
                functionSets = PbcFunctionSets.Default;
            }

            // Only the seven set values built in CreatePbcFunctionSetsConfList are found here. Any
            // other value skips the copy and reaches the null return, leaving pbcConf unchanged.
            if (PbcFunctionSetsConfList.Any(x => x.FunctionSet == functionSets))
            {
                var conf = PbcFunctionSetsConfList.First(x => x.FunctionSet == functionSets);
                
                // Each channel copies exactly the fields that GetPbcFunctionSet compares. Because
                // of this, loading a listed preset and then calling GetPbcFunctionSet on the
                // result gives back that same preset. Copying only some of the fields would break
                // this round trip.
                pbcConf.ChannelA.CommandExtendedSp = conf.ChannelA.CommandExtendedSp;
                pbcConf.ChannelA.CommandExtendedLp = conf.ChannelA.CommandExtendedLp;
                pbcConf.ChannelA.CommandExtendedDp = conf.ChannelA.CommandExtendedDp;
                pbcConf.ChannelA.TargetGroupBitMask = conf.ChannelA.TargetGroupBitMask;

                pbcConf.ChannelB.CommandExtendedSp = conf.ChannelB.CommandExtendedSp;
                pbcConf.ChannelB.CommandExtendedLp = conf.ChannelB.CommandExtendedLp;
                pbcConf.ChannelB.CommandExtendedDp = conf.ChannelB.CommandExtendedDp;
                pbcConf.ChannelB.TargetGroupBitMask = conf.ChannelB.TargetGroupBitMask;
                
                pbcConf.ChannelC.CommandExtendedSp = conf.ChannelC.CommandExtendedSp;
                pbcConf.ChannelC.CommandExtendedLp = conf.ChannelC.CommandExtendedLp;
                pbcConf.ChannelC.CommandExtendedDp = conf.ChannelC.CommandExtendedDp;
                pbcConf.ChannelC.TargetGroupBitMask = conf.ChannelC.TargetGroupBitMask;
                
                pbcConf.ChannelD.CommandExtendedSp = conf.ChannelD.CommandExtendedSp;
                pbcConf.ChannelD.CommandExtendedLp = conf.ChannelD.CommandExtendedLp;
                pbcConf.ChannelD.CommandExtendedDp = conf.ChannelD.CommandExtendedDp;
                pbcConf.ChannelD.TargetGroupBitMask = conf.ChannelD.TargetGroupBitMask;

                return pbcConf;
            }

            // Callers must handle null here, because it is the only signal that the requested
            // preset was not found.
            return null;
        }

        

        /// <summary>
        /// Builds the seven presets. Each one assigns channels A to D a short, long and double
        /// press command, each with a parameter, plus a target group mask. No two entries have the
        /// same 28 values, so GetPbcFunctionSet can never see two presets match at once.
        /// </summary>
        private static void CreatePbcFunctionSetsConfList()
        {
            PbcFunctionSetsConfList = new List<PbcFunctionalSet>()
            {
                new PbcFunctionalSet()
                {
                    // In Default, channels C and D recall scene parameters 0 and 1, which
                    // descriptions show as scenes 1 and 2. Default is also the preset loaded for
                    // Unknown and Customized requests.
                    FunctionSet = PbcFunctionSets.Default,
                    ChannelA = new PbConfigurationBase((PbCommandsSp.Toggle, 0),(PbCommandsLp.Dim, 0),(PbCommandsDp.StartStopLR, 0),TargetGroups16Flags.AllGroups),
                    ChannelB = new PbConfigurationBase((PbCommandsSp.ScenesToggle, 0),(PbCommandsLp.CT, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups),
                    ChannelC = new PbConfigurationBase((PbCommandsSp.RecallSceneX, 0),(PbCommandsLp.Disabled, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups),
                    ChannelD = new PbConfigurationBase((PbCommandsSp.RecallSceneX, 1),(PbCommandsLp.Disabled, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups)
                },
                new PbcFunctionalSet()
                {
                    FunctionSet = PbcFunctionSets.TunableWhite2ch,
                    ChannelA = new PbConfigurationBase((PbCommandsSp.Toggle, 0),(PbCommandsLp.Dim, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Group1),
                    ChannelB = new PbConfigurationBase((PbCommandsSp.Toggle, 0),(PbCommandsLp.Dim, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Group2),
                    ChannelC = new PbConfigurationBase((PbCommandsSp.Disabled, 0),(PbCommandsLp.CT, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Group1),
                    ChannelD = new PbConfigurationBase((PbCommandsSp.Disabled, 0),(PbCommandsLp.CT, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Group2)
                },
                new PbcFunctionalSet()
                {
                    FunctionSet = PbcFunctionSets.Dimming2ch,
                    ChannelA = new PbConfigurationBase((PbCommandsSp.Toggle, 0),(PbCommandsLp.Dim, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Group1),
                    ChannelB = new PbConfigurationBase((PbCommandsSp.Toggle, 0),(PbCommandsLp.Dim, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Group2),
                    ChannelC = new PbConfigurationBase((PbCommandsSp.SwitchOn, 0),(PbCommandsLp.Disabled, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups),
                    ChannelD = new PbConfigurationBase((PbCommandsSp.SwitchOff, 0),(PbCommandsLp.Disabled, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups)
                },
                new PbcFunctionalSet()
                {
                    FunctionSet = PbcFunctionSets.Dimming4ch,
                    ChannelA = new PbConfigurationBase((PbCommandsSp.Toggle, 0),(PbCommandsLp.Dim, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Group1),
                    ChannelB = new PbConfigurationBase((PbCommandsSp.Toggle, 0),(PbCommandsLp.Dim, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Group2),
                    ChannelC = new PbConfigurationBase((PbCommandsSp.Toggle, 0),(PbCommandsLp.Dim, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Group3),
                    ChannelD = new PbConfigurationBase((PbCommandsSp.Toggle, 0),(PbCommandsLp.Dim, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Group4)
                },
                new PbcFunctionalSet()
                {
                    FunctionSet = PbcFunctionSets.SceneControl,
                    ChannelA = new PbConfigurationBase((PbCommandsSp.RecallSceneX, 0),(PbCommandsLp.Disabled, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups),
                    ChannelB = new PbConfigurationBase((PbCommandsSp.RecallSceneX, 1),(PbCommandsLp.Disabled, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups),
                    ChannelC = new PbConfigurationBase((PbCommandsSp.RecallSceneX, 2),(PbCommandsLp.Disabled, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups),
                    ChannelD = new PbConfigurationBase((PbCommandsSp.RecallSceneX, 3),(PbCommandsLp.Disabled, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups)
                },
                new PbcFunctionalSet()
                {
                    FunctionSet = PbcFunctionSets.LrResume,
                    ChannelA = new PbConfigurationBase((PbCommandsSp.ToggleLrGroup, 0),(PbCommandsLp.DimLrGroup, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Unknown),
                    ChannelB = new PbConfigurationBase((PbCommandsSp.LrResume, 0),(PbCommandsLp.Disabled, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Unknown),
                    ChannelC = new PbConfigurationBase((PbCommandsSp.SwitchOff, 0),(PbCommandsLp.Disabled, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups),
                    ChannelD = new PbConfigurationBase((PbCommandsSp.Toggle, 0),(PbCommandsLp.Dim, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.Group4)
                },
                new PbcFunctionalSet()
                {
                    FunctionSet = PbcFunctionSets.TunableWhite1chHcl,
                    ChannelA = new PbConfigurationBase((PbCommandsSp.Toggle, 0),(PbCommandsLp.Dim, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups),
                    ChannelB = new PbConfigurationBase((PbCommandsSp.ScenesToggle, 0),(PbCommandsLp.CT, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups),
                    ChannelC = new PbConfigurationBase((PbCommandsSp.RecallSceneX, 0),(PbCommandsLp.Disabled, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups),
                    ChannelD = new PbConfigurationBase((PbCommandsSp.HclResume, 0),(PbCommandsLp.Disabled, 0),(PbCommandsDp.Disabled, 0),TargetGroups16Flags.AllGroups)
                }
            };
        }
    }
}
