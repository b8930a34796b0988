/*
 * Builds a settings-style row in code: a hidden red asterisk, a wrapping name label, a
 * caller-supplied view on the right and a smaller description line beneath. The constructor
 * creates the child controls once and keeps them in readonly fields. Name and ParameterView write
 * straight to those controls. IsModified and Description are bindable properties whose change
 * callbacks toggle the asterisk and the description label.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls.Cells
{
    public class GroupContentCellView: ContentView
    {
        public GroupContentCellView()
        {
            // Column 0 is a fixed 10-unit strip for the asterisk, and columns 1 and 2 split the
            // remaining width equally between the name and the parameter view. Row 0 takes the
            // leftover height, and row 1 sizes itself to the description.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(10, GridUnitType.Absolute)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)}
                }
            };

            // The asterisk stays hidden until IsModified becomes true.
            _starView = new Label {Text = "*", TextColor = Color.Red, IsVisible = false};
            grid.Children.Add(_starView, 0, 0);

            _nameLabel = new Label
            {
                TextColor = Styles.MainDarkTextColor,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 15,
                LineBreakMode = LineBreakMode.WordWrap
            };
            grid.Children.Add(_nameLabel, 1, 0);

            // Wrapping the parameter in a ContentView keeps its grid cell and end alignment the
            // same for whatever view is later assigned through ParameterView.
            _parameterView = new ContentView
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            grid.Children.Add(_parameterView, 2, 0);

            _descriptionLabel = new Label
            {
                TextColor = Styles.SecondaryDarkTextColor,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12,
                IsVisible = false
            };
            grid.Children.Add(_descriptionLabel, 1, 1);
            // Spanning two columns lets the description run under both the name and the parameter
            // view instead of only the name's half.
            Grid.SetColumnSpan(_descriptionLabel, 2);

            // With zero spacing, the 10-unit asterisk strip sits flush against the name text and
            // the rows have no gap.
            grid.ColumnSpacing = 0;
            grid.RowSpacing = 0;

            Content = grid;
        }

        private readonly Label _descriptionLabel;
        private readonly Label _nameLabel;
        private readonly ContentView _parameterView;
        private readonly Label _starView;

        /// <summary>
        /// The getter and setter use the wrapper's Content, so assigning null empties the
        /// right-hand cell.
        /// </summary>
        public View ParameterView
        {
            get => _parameterView.Content;
            set => _parameterView.Content = value;
        }

        /// <summary>
        /// This is not bindable; it reads and writes the label text directly.
        /// </summary>
        public string Name
        {
            get => _nameLabel.Text;
            set => _nameLabel.Text = value;
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public bool IsModified
        {
            get => (bool)GetValue(IsModifiedProperty);
            set => SetValue(IsModifiedProperty, value);
        }

        /// <summary>
        /// The asterisk's visibility mirrors the flag: true shows it and false hides it.
        /// </summary>
        public static readonly BindableProperty IsModifiedProperty = BindableProperty.Create(nameof(IsModified), typeof(bool), typeof(GroupContentCellView), false,
                                                                                            propertyChanged: (bindable, oldValue, newValue) => { (bindable as GroupContentCellView)._starView.IsVisible = (bool)newValue; });

        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(GroupContentCellView), "",
                                                                   propertyChanged: (bindable, oldValue, newValue) =>
                                                                   {
                                                                        // Null becomes "" so the Length check below cannot
                                                                        // throw. Null or "" hides the description label, and
                                                                        // any other text shows it.
                                                                        if (newValue == null)
                                                                            newValue = string.Empty;

                                                                       var control = bindable as GroupContentCellView;
                                                                       control._descriptionLabel.Text = (string) newValue;
                                                                       control._descriptionLabel.IsVisible = ((string) newValue).Length > 0;
                                                                   });
    }
}
