/*
 * An end-aligned text entry that asks for a new layout on every text change, with a bindable
 * validity flag.
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class TextEntry : Entry
    {
        public TextEntry()
        {
            TextColor = Styles.MainDarkTextColor;
            HorizontalTextAlignment = TextAlignment.End;
            TextChanged += OnTextChanged_Grow;
        }

        /// <summary>
        /// Defaults to true, so the entry counts as valid until something binds or sets it.
        /// </summary>
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid),
            typeof(bool),
            typeof(TextEntry),
            true,
            BindingMode.OneWay);

        /// <summary>
        /// Invalidating the measure on each change makes the layout measure the entry again, so its
        /// size can follow the current text.
        /// </summary>
        private void OnTextChanged_Grow(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            InvalidateMeasure();
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }
    }
}
