/*
 * Builds one row as a four-column grid and forwards each bindable property, through its change
 * callback, to the child view that shows it. Column 0 holds the icon, column 1 the title and
 * description, column 2 the ParameterView and column 3 the arrow. The icon, description and arrow
 * stay hidden until their property gives them content. One tap recognizer on the grid drives both
 * the selection toggle and the click command.
 */
using System.Windows.Input;

namespace Syrovio.T4TField.Maui.Controls.ListItem
{
    /// <summary>
    /// A row of a list or menu: icon, title, description, an optional view for its own buttons and an
    /// arrow. A tap selects the row (when selecting is allowed) and runs ClickItemCommand.
    /// </summary>
    public class ListItemView : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(ListItemView), string.Empty, propertyChanged: (b, o, n) => ((ListItemView)b)._title.Text = (string)n);

        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create(nameof(Description), typeof(string), typeof(ListItemView), string.Empty, propertyChanged: (b, o, n) => ((ListItemView)b).UpdateDescription());

        public static readonly BindableProperty IconImageProperty =
            BindableProperty.Create(nameof(IconImage), typeof(string), typeof(ListItemView), null, propertyChanged: (b, o, n) => ((ListItemView)b).UpdateIcon());

        public static readonly BindableProperty HasArrowProperty =
            BindableProperty.Create(nameof(HasArrow), typeof(bool), typeof(ListItemView), false, propertyChanged: (b, o, n) => ((ListItemView)b)._arrow.IsVisible = (bool)n);

        public static readonly BindableProperty IsSelectableProperty =
            BindableProperty.Create(nameof(IsSelectable), typeof(bool), typeof(ListItemView), false);

        public static readonly BindableProperty IsSelectingAllowedProperty =
            BindableProperty.Create(nameof(IsSelectingAllowed), typeof(bool), typeof(ListItemView), true);

        /// <summary>
        /// TwoWay: the state a tap toggles is written back to the bound source.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(ListItemView), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((ListItemView)b).UpdateSelection());

        public static readonly BindableProperty ClickItemCommandProperty =
            BindableProperty.Create(nameof(ClickItemCommand), typeof(ICommand), typeof(ListItemView));

        public static readonly BindableProperty ParameterViewProperty =
            BindableProperty.Create(nameof(ParameterView), typeof(View), typeof(ListItemView), null, propertyChanged: (b, o, n) => ((ListItemView)b).UpdateParameterView((View)o, (View)n));

        private readonly Grid _grid = new Grid { ColumnSpacing = 8, Padding = new Thickness(10, 6) };
        /// <summary>
        /// Change callbacks fire only when a value changes, not for the default. So each child
        /// starts in its initializer matching its property's default: the icon, description and
        /// arrow are hidden.
        /// </summary>
        private readonly Image _icon = new Image { WidthRequest = 30, IsVisible = false };
        private readonly Label _title = new Label { FontSize = 17, VerticalTextAlignment = TextAlignment.Center };
        private readonly Label _description = new Label { FontSize = 13, IsVisible = false };
        private readonly Image _arrow = new Image { Source = "arrow_right.png", WidthRequest = 20, IsVisible = false };

        public ListItemView()
        {
            // The three Auto columns size to the icon, parameter view and arrow; the Star column
            // gives the title and description whatever width is left.
            _grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            _grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            _grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            _grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            _grid.Add(_icon, 0, 0);
            _grid.Add(new VerticalStackLayout { Children = { _title, _description } }, 1, 0);
            _grid.Add(_arrow, 3, 0);
            _grid.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
            Content = _grid;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public string IconImage
        {
            get => (string)GetValue(IconImageProperty);
            set => SetValue(IconImageProperty, value);
        }

        public bool HasArrow
        {
            get => (bool)GetValue(HasArrowProperty);
            set => SetValue(HasArrowProperty, value);
        }

        public bool IsSelectable
        {
            get => (bool)GetValue(IsSelectableProperty);
            set => SetValue(IsSelectableProperty, value);
        }

        public bool IsSelectingAllowed
        {
            get => (bool)GetValue(IsSelectingAllowedProperty);
            set => SetValue(IsSelectingAllowedProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public ICommand ClickItemCommand
        {
            get => (ICommand)GetValue(ClickItemCommandProperty);
            set => SetValue(ClickItemCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the view with the row's own buttons, shown before the arrow.
        /// </summary>
        public View ParameterView
        {
            get => (View)GetValue(ParameterViewProperty);
            set => SetValue(ParameterViewProperty, value);
        }

        private void OnTapped()
        {
            // Selection needs both flags. With either one false, the tap still runs the command
            // below but leaves IsSelected unchanged.
            if (IsSelectable && IsSelectingAllowed)
            {
                IsSelected = !IsSelected;
            }

            // Runs after the toggle, so a command bound to the same view model already sees the
            // new IsSelected through the TwoWay binding. With no command, or with CanExecute(null)
            // false, the tap only toggles.
            if (ClickItemCommand?.CanExecute(null) == true)
            {
                ClickItemCommand.Execute(null);
            }
        }

        private void UpdateDescription()
        {
            _description.Text = Description;
            // A null or empty description is hidden, so only the title shows in column 1.
            _description.IsVisible = !string.IsNullOrEmpty(Description);
        }

        private void UpdateIcon()
        {
            _icon.Source = IconImage;
            // With no image name the icon is hidden and column 0 shows nothing.
            _icon.IsVisible = !string.IsNullOrEmpty(IconImage);
        }

        private void UpdateSelection()
        {
            // The grey background is the only sign of selection.
            _grid.BackgroundColor = IsSelected ? Colors.LightGray : Colors.Transparent;
        }

        private void UpdateParameterView(View oldView, View newView)
        {
            // The old view is removed before the new one is added, so column 2 never holds two
            // parameter views; setting null only removes.
            if (oldView != null)
            {
                _grid.Remove(oldView);
            }

            if (newView != null)
            {
                _grid.Add(newView, 2, 0);
            }
        }
    }
}
