/*
 * A serializable four-channel push button set tagged with an IpbFunctionSets value. It adds value
 * equality over the function set and all four channels, a Clone that clones each channel, and a
 * mapping from the function set to a PushButtonBehaviours value.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.Models.Enums;
using System;
using System.Runtime.Serialization;

namespace Syrovio.Bt.Core.Models.InputDevice
{
    [DataContract(Name = "IpbFunctionalSet", Namespace = "http://schemas.syrovio.example/2017/03/LUXeye")]
    [KnownType(typeof(IpbFunctionalSet))]
    public class IpbFunctionalSet : PbFunctionalSetBase
    {
        [DataMember]
        public IpbFunctionSets FunctionSet { get; set; }

        /// <summary>
        /// Declared with new, so a call through a PbFunctionalSetBase reference runs the base Clone
        /// and returns an instance without FunctionSet.
        /// </summary>
        public new IpbFunctionalSet Clone()
        {
            var clone = new IpbFunctionalSet
            {
                FunctionSet = this.FunctionSet,
                ChannelA = this.ChannelA.Clone(),
                ChannelB = this.ChannelB.Clone(),
                ChannelC = this.ChannelC.Clone(),
                ChannelD = this.ChannelD.Clone()
            };
            return clone;
        }

        /// <summary>
        /// Channels are compared with PbConfigurationBase.Equals on the other object's channels, so
        /// a null channel there throws NullReferenceException.
        /// </summary>
        public override bool Equals(object obj)
        {
            var val = obj as IpbFunctionalSet;
            if (val == null) return false;
            if (val.FunctionSet != this.FunctionSet) return false;            
            if (!val.ChannelA.Equals(this.ChannelA)) return false;
            if (!val.ChannelB.Equals(this.ChannelB)) return false;
            if (!val.ChannelC.Equals(this.ChannelC)) return false;
            if (!val.ChannelD.Equals(this.ChannelD)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // Uses only FunctionSet, which equal instances always share, so equal objects get
            // equal hashes.
            return this.FunctionSet.GetHashCode();
        }


        /// <summary>
        /// OnOffDimG1G2withStartStopLr maps to the same OnOffDimG1G2 as plain OnOffDimG1G2, and any
        /// value outside the listed cases falls back to OnOffDimStartStopLr.
        /// </summary>
        public PushButtonBehaviours ConvertToPushButtonBehaviours()
        {
            PushButtonBehaviours behaviours;
            switch (this.FunctionSet)
            {
                case IpbFunctionSets.On:
                    behaviours = PushButtonBehaviours.On;
                    break;
                case IpbFunctionSets.OnOff:
                    behaviours = PushButtonBehaviours.OnOff;
                    break;
                case IpbFunctionSets.OnOffDim:
                    behaviours = PushButtonBehaviours.OnOffDimming;
                    break;
                case IpbFunctionSets.OnOffDimStartStopLr:
                    behaviours = PushButtonBehaviours.OnOffDimStartStopLr;
                    break;
                case IpbFunctionSets.OnOffDimG1G2:
                    behaviours = PushButtonBehaviours.OnOffDimG1G2;
                    break;
                case IpbFunctionSets.OnOffDimG1G2withStartStopLr:
                    behaviours = PushButtonBehaviours.OnOffDimG1G2;
                    break;
                default:
                    behaviours = PushButtonBehaviours.OnOffDimStartStopLr;
                    break;
            }

            return behaviours;
        }
    }
}
