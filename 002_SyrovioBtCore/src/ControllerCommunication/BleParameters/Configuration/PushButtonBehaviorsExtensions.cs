/*
 * Maps each older push-button behaviour to the integrated push-button function set that does the
 * same, loading that set through IpbUtils.
 */
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.InputDevice;
using Syrovio.Bt.Core.Utils.MultiPushButton;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    public static class PushButtonBehaviorsExtensions
    {
        /// <summary>
        /// The integrated push-button function set that does what the (older) push-button behaviour did.
        /// </summary>
        public static IpbFunctionalSet ConvertToIpbFunctionalSet(this PushButtonBehaviours behaviour)
        {
            // Five behaviours have a set of their own; the switch compares only the enum value.
            switch (behaviour)
            {
                case PushButtonBehaviours.On:
                    return IpbUtils.LoadIpbFunctionSet(IpbFunctionSets.On);
                case PushButtonBehaviours.OnOffDimming:
                    return IpbUtils.LoadIpbFunctionSet(IpbFunctionSets.OnOffDim);
                case PushButtonBehaviours.OnOffDimStartStopLr:
                    return IpbUtils.LoadIpbFunctionSet(IpbFunctionSets.OnOffDimStartStopLr);
                case PushButtonBehaviours.OnOffDimG1G2:
                    return IpbUtils.LoadIpbFunctionSet(IpbFunctionSets.OnOffDimG1G2);
                case PushButtonBehaviours.OnOffDimG1G2withStartStopLr:
                    return IpbUtils.LoadIpbFunctionSet(IpbFunctionSets.OnOffDimG1G2withStartStopLr);
                // OnOff and every value without a case, including numbers outside the enum, get
                // the OnOff set, so no behaviour is left without a function set.
                default:
                    return IpbUtils.LoadIpbFunctionSet(IpbFunctionSets.OnOff);
            }
        }
    }
}
