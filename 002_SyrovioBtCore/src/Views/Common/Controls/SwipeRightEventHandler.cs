/*
 * Parameterless delegate for a right swipe; handlers receive no arguments.
 */
namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public delegate void SwipeRightEventHandler();
}
