/*
 * Shows one report row: a left-aligned and a right-aligned label in a two-column grid, with a thin
 * full-width separator line below them that the constructor adds in code. The bindable text
 * properties push each new value straight into their label. Setting the type to Title shades the
 * row grey, and HasSeparator shows or hides the line.
 */
using Syrovio.T4TField.Maui.Utils;

namespace Syrovio.T4TField.Maui.Controls.ListItem
{
    public partial class ListReportView : Grid
    {
        private BoxView _separatorLine;

        public ListReportView()
        {
            InitializeComponent();

            // The line is light grey and 1 unit high. It sits in the Auto-height second row, so
            // that row takes only the line's height while the labels fill the star row above.
            _separatorLine = new BoxView
            {
                BackgroundColor = Microsoft.Maui.Graphics.Color.FromRgb(240, 240, 240),
                HeightRequest = 1
            };
            // Column 0, row 1. Spanning both columns runs the line under both labels.
            this.Add(_separatorLine, 0, 1);
            Grid.SetColumnSpan(_separatorLine, 2);

            HasSeparator = true;

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                BackgroundColor = Styles.White;
            }
        }

        /// <summary>
        /// This is a plain property over the line's visibility, not a bindable one, so a binding
        /// cannot target it.
        /// </summary>
        public bool HasSeparator
        {
            get => _separatorLine.IsVisible;
            set => _separatorLine.IsVisible = value;
        }

        public string Element1Text
        {
            get => (string)GetValue(Element1TextProperty);
            set => SetValue(Element1TextProperty, value);
        }

        public string Element2Text
        {
            get => (string)GetValue(Element2TextProperty);
            set => SetValue(Element2TextProperty, value);
        }

        public FlatPropertyType Type
        {
            get => (FlatPropertyType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        /// <summary>
        /// The change callback copies the new text into the left label. It runs only when the value
        /// actually changes, so the default empty string never reaches the label.
        /// </summary>
        public static readonly BindableProperty Element1TextProperty = BindableProperty.Create(
            propertyName: "Element1Text",
            returnType: typeof(string),
            declaringType: typeof(ListReportView),
            defaultValue: "",
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                ((ListReportView)bindable).Elem1.Text = (string)newValue;
            }
        );

        public static readonly BindableProperty Element2TextProperty = BindableProperty.Create(
            propertyName: "Element2Text",
            returnType: typeof(string),
            declaringType: typeof(ListReportView),
            defaultValue: "",
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                ((ListReportView)bindable).Elem2.Text = (string)newValue;
            }
        );

        public static readonly BindableProperty TypeProperty = BindableProperty.Create(
            propertyName: "Type",
            returnType: typeof(FlatPropertyType),
            declaringType: typeof(ListReportView),
            defaultValue: FlatPropertyType.KeyValue,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                var view = (ListReportView)bindable;
                // Only Title changes the look, giving a grey background. Other values leave the
                // current background unchanged.
                if (newValue.Equals(FlatPropertyType.Title))
                {
                    view.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#cccccc");
                }
            }
        );

    }
}
