/*
 * Holds one 16-byte scenes page made of four 4-byte scene records. Page index n is addressed as
 * property id ScenesDataPage1 + n, and each record is read or written by its slot, 0 to 3.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Scenes
{
    public class ScenesDataPage : PcsParameter<byte[]>
    {
        public const int PackageSize = 16;
        public const int ScenesPerPage = 4;

        public ScenesDataPage(IPcsParameterHandler parameterHandler, byte pageIndex)
            : base(new ParameterMetaData(TopicIds.Scenes,
                (byte)(ScenesPropertyIds.ScenesDataPage1 + pageIndex),
                PropertyType.Medium,
                nameof(ScenesDataPage),
                StopCondition.None,
                DefaultTimeoutInMilliS),
                parameterHandler,
                new byte[PackageSize])
        {
        }
        public ControllerSceneData GetControllerScene(byte index)
        {
            return new ControllerSceneData(Data, index);
        }

        /// <summary>
        /// Only the local buffer changes; slot 3 fills bytes 12 to 15, and nothing reaches the
        /// controller until SetAsync is called.
        /// </summary>
        public void SetControllerScene(ControllerSceneData scene, byte index)
        {
            for (int i = 0; i < 4; i++)
            {
                Data[index * 4 + i] = scene.Data[i];
            }
        }
    }
}
