/*
 * Reads the 13-byte live-data parameter 30 with a forced refresh. Bytes 1 to 12 are split into
 * four groups of three: a light-level byte followed by a 16-bit TW level stored high byte first.
 */
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes
{
    public class LightStatusGroups : PcsParameter<byte[]>
    {
        public const int PackageSize = 13;

        public LightStatusGroups(IPcsParameterHandler parameterHandler) : base(
            new ParameterMetaData((byte)TopicIds.LiveData, 30, (byte)PropertyType.Medium,
                nameof(LightStatusGroups),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        {
        }
        public async Task<(bool, byte[], ushort[])> GetGroupsStatusAsync()
        {
            var lightLevels = new byte[4];
            var twLevels = new ushort[4];
            var isOffline = (await GetAsync(true)).success;

            for (var i = 0; i < 4; i++)
            {
                lightLevels[i] = Data[(1 + 3 * i)];
                // For example, group 1 takes its light level from Data[4], and its TW level is
                // Data[5] shifted left 8 plus Data[6].
                twLevels[i] = (ushort)((Data[2 + i * 3] << 8) + Data[2 + i * 3 + 1]);
            }
            return (isOffline, lightLevels, twLevels);
        }
    }
}
