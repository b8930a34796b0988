/*
 * Declares a view that carries two bindable values, a Foreground tint color and a Source string.
 * It has no drawing logic of its own. Both properties read and write the bindable property store,
 * so bindings and direct assignments share the same values.
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class IconView : View
    {
        /// <summary>
        /// Defaults to default(Color) until it is set or bound.
        /// </summary>
        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create(
                nameof(Foreground), typeof(Color), typeof(IconView), default(Color));

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(
                nameof(Source), typeof(string), typeof(IconView), default(string));

        public Color Foreground
        {
            get => (Color) GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public string Source
        {
            get => (string) GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}
