/*
 * Finds a view's position by adding its X and Y to those of each ancestor while walking up the
 * parent chain; the topmost element's own offset is not added.
 */
using Microsoft.Maui.Controls;

namespace Syrovio.T4TField.Maui.Utils
{
    public static class ViewUtils
    {
        public static Point PositionOnScreen(View parameterView)
        {
            VisualElement view = parameterView;
            Point offset = new Point();
            while (view.Parent is VisualElement parentElement)
            {
                offset.X += view.X;
                offset.Y += view.Y;
                view = parentElement;
            }
            return offset;
        }
    }
}
