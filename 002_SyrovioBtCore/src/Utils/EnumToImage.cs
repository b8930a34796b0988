/*
 * Maps a controller type to the file name of its image. Unknown and any unlisted type give an
 * empty string instead of a name.
 */
using Syrovio.Bt.Core.ControllerCommunication;

namespace Syrovio.Bt.Core.Utils
{
    public static class EnumToImage
    {
        public static string ControllerTypesToImageName(ControllerTypes ctrlType)
        {
            switch (ctrlType)
            {
                case ControllerTypes.LuxEyeSwitch:
                    return "luxeyeswitch.png";
                case ControllerTypes.LuxEyeDali:
                    return "luxeyedali.png";
                case ControllerTypes.DaliAcuBt:
                    return "dalicon.png";
                case ControllerTypes.DaliEcoBt:
                    return "dalieco.png";
                // DaliEcoRtcBt shares the DaliEco image.
                case ControllerTypes.DaliEcoRtcBt:
                    return "dalieco.png";
                case ControllerTypes.Unknown:
                default:
                    return string.Empty;
            }
        }
    }
}
