/*
 * Shows Text in a centred label inside a Border whose Stroke and StrokeThickness follow
 * BorderColor and BorderThickness. Change callbacks copy each value into the border or the label.
 * The label's colour is worked out again from TextColor and IsEnabledFake whenever either of them
 * changes.
 */
namespace Syrovio.T4TField.Maui.Controls
{
    /// <summary>
    /// A rounded, bordered box showing a text (a time or a level) that the user taps to change.
    /// IsEnabledFake greys the box without disabling its tap gestures.
    /// </summary>
    public class RoundedBox : Border
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RoundedBox), string.Empty, propertyChanged: (b, o, n) => ((RoundedBox)b)._label.Text = (string)n);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RoundedBox), Colors.Black, propertyChanged: (b, o, n) => ((RoundedBox)b).UpdateColors());

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundedBox), Colors.Gray, propertyChanged: (b, o, n) => ((RoundedBox)b).Stroke = (Color)n);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(RoundedBox), 1d, propertyChanged: (b, o, n) => ((RoundedBox)b).StrokeThickness = (double)n);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(RoundedBox), Colors.Transparent);

        public static readonly BindableProperty IsEnabledFakeProperty =
            BindableProperty.Create(nameof(IsEnabledFake), typeof(bool), typeof(RoundedBox), true, propertyChanged: (b, o, n) => ((RoundedBox)b).UpdateColors());

        private readonly Label _label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public RoundedBox()
        {
            Content = _label;
            // Callbacks do not fire for default values, so the constructor applies the defaults by
            // hand: a gray stroke of thickness 1 and black text.
            Stroke = BorderColor;
            StrokeThickness = BorderThickness;
            UpdateColors();
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderThickness
        {
            get => (double)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        /// <summary>
        /// Gets or sets the colour of the box's corner highlight.
        /// </summary>
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public bool IsEnabledFake
        {
            get => (bool)GetValue(IsEnabledFakeProperty);
            set => SetValue(IsEnabledFakeProperty, value);
        }

        private void UpdateColors()
        {
            // The greyed state only changes the text colour, and TextColor itself is kept. For
            // example, with TextColor red and IsEnabledFake false the text is light grey; setting
            // IsEnabledFake back to true shows red again.
            _label.TextColor = IsEnabledFake ? TextColor : Colors.LightGray;
        }
    }
}
