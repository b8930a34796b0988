/*
 * Positions for scene records: ColorTemperature takes 0–1 before LightLevel 2 and FadeTime 3, and
 * the group light status and groupcast page enums give base positions.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    namespace Scenes
    {
        public enum ControllerSceneDataIndexes
        {
            ColorTemperature = 0,
            LightLevel = 2,
            FadeTime
        }

        public enum LightStatusGroupsByteIds
        {
            DimLevelGxBase = 1,
            TwLevelGxBase = 2
        }

        public enum ScenesGroupcastDataPageByteIds
        {
            SceneId,
            FadeTime,
            DimLevelBase,
            CtBase
        }

        public enum RecallSceneByteIds
        {
            SceneId = 0
        }
    }
}
