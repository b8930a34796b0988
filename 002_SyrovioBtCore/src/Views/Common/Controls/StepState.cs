/*
 * Step display states: Closed is 0 and the default, then Opened and Hidden.
 */
namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public enum StepState
    {
        Closed, Opened, Hidden
    }
}
