using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes
{
    /// <summary>
    /// This is a Medium parameter.
    /// Its topicId is Scenes, its propertyId is '33'.
    /// Recalls a scene and visualizes it on the controller.
    /// </summary>
    public class RecallScene : PcsParameter<byte[]>
    {
        public const int PackageSize = 1;
        //size is not a choice, it depends on what the controller is expecting

        public RecallScene(IPcsParameterHandler parameterHandler) : base(new ParameterMetaData(
            TopicIds.Scenes,
            33,//this is related to topic id
            PropertyType.Medium,
            nameof(RecallScene)), parameterHandler, new byte[PackageSize])
        {
            //nothing to add
        }

        /// <summary>
        /// Writes the scene id to the controller so that the scene gets recalled
        /// </summary>
        public async Task RecallAsync(int sceneId)
        { 
            Data[0] = (byte)sceneId;
            await this.SetAsync();
        }
    }
}
