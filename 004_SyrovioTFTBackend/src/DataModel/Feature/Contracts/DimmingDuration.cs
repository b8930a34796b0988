/*
 * Specialises CustomArray<int> with base arguments -1 and 5, adding no members.
 */
using Syrovio.TFTBackend.DataModel.Helper;

namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public class DimmingDuration : CustomArray<int>
    {
        public DimmingDuration() : base(-1, 5) { }
    }
}
