/*
 * An Editor that asks its layout to measure it again after every text change, so its size can
 * follow the content.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
{
    public class ExpandableEditor : Editor
    {
        public ExpandableEditor()
        {
            TextChanged += OnTextChanged_Grow;
        }

        private void OnTextChanged_Grow(object sender, TextChangedEventArgs e)
        {
            InvalidateMeasure();
        }


    }
}
