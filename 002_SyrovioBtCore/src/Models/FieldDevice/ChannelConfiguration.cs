/*
 * Pairs one ConfigurationParameters identifier with a single byte value for a channel setting.
 */
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Models.FieldDevice
{
    public class ChannelConfiguration
    {
        public ConfigurationParameters Parameter { get; set; }
        public byte Value { get; set; }

        public ChannelConfiguration()
        { 
        }
    }
}
