/*
 * Groups four push button channel configurations, A to D, each created with disabled defaults so
 * none start null. Clone copies every channel through PbConfigurationBase.Clone, giving a copy
 * whose channels are separate objects.
 */
using System.Runtime.Serialization;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Models.InputDevice
{
    [DataContract(Name = "PbFunctionalSetBase", Namespace = "http://schemas.syrovio.example/2017/03/LUXeye")]
    public class PbFunctionalSetBase
    {
        [DataMember]
        public PbConfigurationBase ChannelA { get; set; }


        [DataMember]
        public PbConfigurationBase ChannelB { get; set; }


        [DataMember]
        public PbConfigurationBase ChannelC { get; set; }


        [DataMember]
        public PbConfigurationBase ChannelD { get; set; }

        public PbFunctionalSetBase()
        {
            ChannelA = new PbConfigurationBase();
            ChannelB = new PbConfigurationBase();
            ChannelC = new PbConfigurationBase();
            ChannelD = new PbConfigurationBase();
        }


        /// <summary>
        /// Always returns a plain base instance, even when called on a derived set;
        /// IpbFunctionalSet hides it with its own Clone.
        /// </summary>
        public PbFunctionalSetBase Clone()
        {
            var clone = new PbFunctionalSetBase
            {
                ChannelA = this.ChannelA.Clone(),
                ChannelB = this.ChannelB.Clone(),
                ChannelC = this.ChannelC.Clone(),
                ChannelD = this.ChannelD.Clone()
            };
            return clone;
        }
    }
}
