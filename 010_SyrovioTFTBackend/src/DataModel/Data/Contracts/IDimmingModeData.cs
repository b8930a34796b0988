/*
 * Holds the dimming modes offered and an int for the one that is selected.
 */
using System.Collections.Generic;

namespace Syrovio.TFTBackend.DataModel.Data.Contracts
{
    public interface IDimmingModeData
    {
        List<DimmingMode> ModesCollection { get; set; }
        int SelectedDimmingMode { get; set; }
    }

    public enum DimmingMode
    {
        DimModeAstroStepDIM,
        AstroDim
    }
}
