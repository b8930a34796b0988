using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Models.App;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes
{
    /// <summary>
    /// This is a Medium parameter.
    /// </summary>
    public class ScenesGroupcastDataPage : PcsParameter<byte[]>
    {
        public const int PackageSize = 14;
        private const int GroupsSceneDataNum = 4;

        public ScenesGroupcastDataPage(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.Scenes,
                32,
                PropertyType.Medium,
                nameof(ScenesGroupcastDataPage)), parameterHandler, new byte[PackageSize])
        {
            //nothing special to add
        }

        /// <summary>
        /// Write Scene structure to the device
        /// </summary>
        public Task<bool> SetValueAsync(SceneGroupcast scene)
        {
            // Scene index
            Data[0] = scene.Index;
            // Scene fade-in time
            Data[1] = scene.FadeInTimeInS;

            for (int i = 0; i < GroupsSceneDataNum; i++)
            {
                // Write Scene light level of the group
                Data[2 + (i * 3)] = scene.LightLevels[i];
                // Write Scene TW level of the group, high byte first
                Data[3 + (i * 3)] = (byte)(scene.TwLevels[i] >> 8);
                Data[3 + (i * 3) + 1] = (byte)(scene.TwLevels[i] & 255);
            }

            return SetAsync();
        }

        /// <summary>
        /// Read Scene structure from the device
        /// </summary>
        public async Task<(bool, SceneGroupcast)> ReadValueAsync(int sceneId)
        {
            SceneGroupcast scene = new SceneGroupcast();

            // Write the index inside the package to read the correct Scene
            Data[0] = (byte)sceneId;
            var (success, _) = await GetAsync(true);
            if (success)
            {
                // Get index
                scene.Index = Data[0];
                // Get fade-in time
                scene.FadeInTimeInS = Data[1];

                for (int i = 0; i < GroupsSceneDataNum; i++)
                {
                    // Get light levels
                    scene.LightLevels[i] = Data[2 + (i * 3)];
                    // Get TW levels
                    scene.TwLevels[i] = (ushort)((Data[3 + (i * 3)] << 8) + Data[3 + (i * 3) + 1]);
                }
            }
            return (success, scene);
        }
    }
}
