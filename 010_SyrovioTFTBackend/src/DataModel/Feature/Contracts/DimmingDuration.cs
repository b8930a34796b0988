/*
 * A long-valued CustomArray that passes -1 and 5 to its base constructor.
 */
using Syrovio.TFTBackend.DataModel.Helper;

namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public class DimmingDuration : CustomArray<long>
    {
        public DimmingDuration() : base(-1, 5)
        {
        }
    }
}
