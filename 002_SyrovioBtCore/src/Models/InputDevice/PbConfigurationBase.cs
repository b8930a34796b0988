/*
 * Holds three command-and-parameter tuples (Sp, Lp, Dp) and a 16-bit target group mask for one
 * push button channel. It provides value equality, a matching hash and a Clone. The parameterless
 * constructor sets every command to Disabled with parameter 0 and clears the mask. The other
 * constructor takes the mask as TargetGroups16Flags and stores it as a ushort.
 */
using Syrovio.Bt.Core.Models.Enums;
using System.Runtime.Serialization;

namespace Syrovio.Bt.Core.Models.InputDevice
{
    [DataContract(Name = "PbConfigurationBase", Namespace = "http://schemas.syrovio.example/2017/03/LUXeye")]
    public class PbConfigurationBase : IPbConfiguration
    {
        [DataMember]
        public (PbCommandsSp PbSpCommands, byte PbSpParameter) CommandExtendedSp { get; set; }


        [DataMember]
        public (PbCommandsLp PbLpCommands, byte PbLpParameter) CommandExtendedLp { get; set; }


        [DataMember]
        public (PbCommandsDp PbDpCommands, byte PbDpParameter) CommandExtendedDp { get; set; }


        /// <summary>
        /// Each bit stands for one of 16 target groups; PbConfiguration reads the low four bits as
        /// a 4-group mask.
        /// </summary>
        [DataMember]
        public ushort TargetGroupBitMask { get; set; }


        public PbConfigurationBase()
        {
            CommandExtendedSp = (PbCommandsSp.Disabled, 0);
            CommandExtendedLp = (PbCommandsLp.Disabled, 0);
            CommandExtendedDp = (PbCommandsDp.Disabled, 0);
            TargetGroupBitMask = 0;
        }


        public PbConfigurationBase(
            (PbCommandsSp command, byte groupParameter) commandExtendedSp,
            (PbCommandsLp command, byte groupParameter) commandExtendedLp,
            (PbCommandsDp command, byte groupParameter) commandExtendedDp,
            TargetGroups16Flags targetGroupBitMask)
        {
            CommandExtendedSp = commandExtendedSp;
            CommandExtendedLp = commandExtendedLp;
            CommandExtendedDp = commandExtendedDp;
            this.TargetGroupBitMask = (ushort)targetGroupBitMask;
        }

        /// <summary>
        /// All four members are value types, so the clone shares no state with this instance.
        /// </summary>
        public PbConfigurationBase Clone()
        {
            var clone = new PbConfigurationBase
            {
                CommandExtendedSp = this.CommandExtendedSp,
                CommandExtendedLp = this.CommandExtendedLp,
                CommandExtendedDp = this.CommandExtendedDp,
                TargetGroupBitMask = this.TargetGroupBitMask
            };
            return clone;
        }

        /// <summary>
        /// Tuple Equals compares command and parameter element by element, so commands that are
        /// equal but carry different parameters differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            var val = obj as PbConfigurationBase;
            if (val == null) return false;
            if (!val.CommandExtendedSp.Equals(this.CommandExtendedSp)) return false;
            if (!val.CommandExtendedLp.Equals(this.CommandExtendedLp)) return false;
            if (!val.CommandExtendedDp.Equals(this.CommandExtendedDp)) return false;
            if (val.TargetGroupBitMask != this.TargetGroupBitMask) return false;
            return true;
        }

        /// <summary>
        /// Combines the same four members that Equals compares with the 17/31 multiply-add scheme;
        /// unchecked lets the multiplication wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + CommandExtendedSp.GetHashCode();
                hash = hash * 31 + CommandExtendedLp.GetHashCode();
                hash = hash * 31 + CommandExtendedDp.GetHashCode();
                hash = hash * 31 + TargetGroupBitMask.GetHashCode();
                return hash;
            }
        }

    }
}
