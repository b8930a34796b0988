/*
 * Three states of a step (closed, opened or hidden), numbered 0 to 2.
 */
namespace Syrovio.Xamarin.Core.Controls
{
    public enum StepState
    {
        Closed,
        Opened,
        Hidden
    }
}
