/*
 * A long-valued CustomArray that passes -1 and 8 to its base constructor.
 */
using Syrovio.TFTBackend.DataModel.Helper;

namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public class AdjustmentLevelOutput : CustomArray<long>
    {
        public AdjustmentLevelOutput(): base(-1, 8)
        {
        }
    }
}
