using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Scenes
{
    /// <summary>
    /// This is a Medium parameter.
    /// </summary>
    public class ScenesDataPage : PcsParameter<byte[]>
    {
        public const int PackageSize = 16;
        public const int ScenesPerPage = 4;

        public ScenesDataPage(IPcsParameterHandler parameterHandler, byte pageIndex)
            : base(new ParameterMetaData(TopicIds.Scenes,
                (byte)(24 + pageIndex),
                PropertyType.Medium,
                nameof(ScenesDataPage)), parameterHandler, new byte[PackageSize])
        {
            //nothing special to add
        }

        /// <summary>
        /// Gets a scene from the page
        /// </summary>
        /// <param name="index">Between 0 and 3 determines the position on the page of the scene</param>
        /// <returns>scene data</returns>
        public ControllerSceneData GetControllerScene(byte index)
        {
            return new ControllerSceneData(this.Data, index);
        }

        /// <summary>
        /// Sets a controller scene in the page.
        /// Param index determines where the scene is placed on the current page.
        /// But not on which page the scene is physically located on the controller.
        /// </summary>
        /// <param name="scene">The scene data to use.Can be null if the scene should be empty</param>
        /// <param name="index">The scene index</param>
        public void SetControllerScene(ControllerSceneData scene, byte index)
        {
            for (int i = 0; i < 4; i++)
            {
                Data[(index * 4) + i] = scene != null ? scene.Data[i] : (byte)0;
            }
        }
    }
}
