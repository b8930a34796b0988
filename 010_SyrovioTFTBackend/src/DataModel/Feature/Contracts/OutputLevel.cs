/*
 * A long-valued CustomArray built with -1 and 5 as base constructor arguments.
 */
using Syrovio.TFTBackend.DataModel.Helper;

namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public class OutputLevel : CustomArray<long>
    {
        public OutputLevel() : base(-1, 5)
        {
        }
    }
}
