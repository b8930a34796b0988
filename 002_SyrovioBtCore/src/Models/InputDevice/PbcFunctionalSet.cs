/*
 * A four-channel push button set that adds only a PbcFunctionSets value to the base channels.
 */
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils.MultiPushButton;

namespace Syrovio.Bt.Core.Models.InputDevice
{
    public class PbcFunctionalSet : PbFunctionalSetBase
    {
        public PbcFunctionSets FunctionSet { get; set; }
    }
}
