// Stand-in for the Android TabGestureService that MainApplication registers (the class is in no part, and nothing in
// 009 asks for it): the text screen has no swipe gestures to follow.
namespace Syrovio.T4TField.Maui.Platforms
{
    public class TabGestureService
    {
    }
}
