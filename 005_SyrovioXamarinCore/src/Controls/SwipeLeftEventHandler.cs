/*
 * Parameterless callback type with no result, named for a left swipe gesture.
 */
namespace Syrovio.Xamarin.Core.Controls
{
    public delegate void SwipeLeftEventHandler();
}
