/*
 * An editor that asks layout to measure it again on every text change, so its height can follow
 * the text.
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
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
