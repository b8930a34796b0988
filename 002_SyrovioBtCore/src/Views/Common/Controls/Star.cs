/*
 * A bold red asterisk label, vertically centred, used to mark a required field.
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class Star : Label
    {
        public Star()
        {
            Text = "*";
            TextColor = Color.Red;
            FontAttributes = FontAttributes.Bold;
            VerticalOptions = LayoutOptions.Center;
        }
    }
}
