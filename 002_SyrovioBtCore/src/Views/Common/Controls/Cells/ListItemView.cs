/*
 * A row of a settings-like list: an optional icon, a title with an optional description below it,
 * a parameter view on the right (a switch, an entry, a value), an optional arrow, and extended
 * content under the row. A tap runs ClickItemCommand (rows of a list without one leave the tap to
 * the list); a selected row, where selecting is allowed, shows a bar
 * at its left edge. Like ButtonListItemView it draws a separator line under itself unless
 * HasSeparator is false.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls.Cells
{
    /// <summary>
    /// The grid has four auto rows (title, description, extended content, separator) and four
    /// columns (icon, text, parameter, arrow); only the text column is star-sized, so the parameter
    /// and arrow stay against the right edge.
    /// </summary>
    public class ListItemView : Grid
    {
        private readonly Image _iconImage;
        private readonly Label _titleLabel;
        private readonly Label _descriptionLabel;
        private readonly ContentView _parameterContent;
        private readonly Label _arrowLabel;
        private readonly ContentView _extendedContent;
        private readonly BoxView _separatorLine;
        private readonly BoxView _selectionMarker;
        /// <summary>
        /// It is created on the first ClickItemCommand change and kept afterwards, so at most one
        /// recognizer is attached.
        /// </summary>
        private TapGestureRecognizer _tapGesture;

        public ListItemView()
        {
            RowSpacing = 0;
            ColumnSpacing = 5;
            // The bottom padding is zero, so the separator in the last row lies on the row's lower
            // edge.
            Padding = new Thickness(10, 5, 5, 0);
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // The icon, description, arrow, extended content and marker start hidden and become
            // visible only through their properties' change callbacks, which do not run for a
            // bindable property's default value.
            _iconImage = new Image { HeightRequest = 30, WidthRequest = 30, VerticalOptions = LayoutOptions.Center, IsVisible = false };
            _titleLabel = new Label { VerticalOptions = LayoutOptions.Center };
            _descriptionLabel = new Label { FontSize = 12, TextColor = Styles.SecondaryDarkTextColor, IsVisible = false };
            _parameterContent = new ContentView { VerticalOptions = LayoutOptions.Center };
            _arrowLabel = new Label { Text = ">", VerticalOptions = LayoutOptions.Center, TextColor = Styles.SecondaryDarkTextColor, IsVisible = false };
            _extendedContent = new ContentView { IsVisible = false };
            _separatorLine = new BoxView { BackgroundColor = Color.FromRgb(240, 240, 240), HeightRequest = 1 };
            _selectionMarker = new BoxView { Color = Styles.BrandMainColor, WidthRequest = 4, HorizontalOptions = LayoutOptions.Start, IsVisible = false };

            // Children.Add takes the column before the row, so the icon sits in column 0 and spans
            // rows 0 and 1, level with both the title and the description.
            Children.Add(_iconImage, 0, 0);
            SetRowSpan(_iconImage, 2);
            Children.Add(_titleLabel, 1, 0);
            Children.Add(_descriptionLabel, 1, 1);
            Children.Add(_parameterContent, 2, 0);
            SetRowSpan(_parameterContent, 2);
            Children.Add(_arrowLabel, 3, 0);
            SetRowSpan(_arrowLabel, 2);
            // The extended content and the separator span all four columns, so they also run under
            // the icon and the arrow.
            Children.Add(_extendedContent, 0, 2);
            SetColumnSpan(_extendedContent, 4);
            Children.Add(_separatorLine, 0, 3);
            SetColumnSpan(_separatorLine, 4);
            // Added last, the four-unit-wide marker shares column 0 with the icon and is drawn
            // above it.
            Children.Add(_selectionMarker, 0, 0);
            SetRowSpan(_selectionMarker, 2);
        }

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ListItemView), string.Empty,
            propertyChanged: (bindable, oldValue, newValue) => ((ListItemView)bindable)._titleLabel.Text = (string)newValue);

        /// <summary>
        /// The text and the visibility change together, so a null or empty description hides the
        /// label.
        /// </summary>
        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(ListItemView), string.Empty,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (ListItemView)bindable;
                control._descriptionLabel.Text = (string)newValue;
                control._descriptionLabel.IsVisible = !string.IsNullOrEmpty((string)newValue);
            });

        /// <summary>
        /// Setting IconImage back to null hides the image again.
        /// </summary>
        public static readonly BindableProperty IconImageProperty = BindableProperty.Create(nameof(IconImage), typeof(ImageSource), typeof(ListItemView), null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (ListItemView)bindable;
                control._iconImage.Source = (ImageSource)newValue;
                control._iconImage.IsVisible = newValue != null;
            });

        /// <summary>
        /// Every change, including a change to null, reaches AddTapGesture, but only the first one
        /// attaches a recognizer.
        /// </summary>
        public static readonly BindableProperty ClickItemCommandProperty = BindableProperty.Create(nameof(ClickItemCommand), typeof(ICommand), typeof(ListItemView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ListItemView)bindable).AddTapGesture());

        /// <summary>
        /// The binding is two-way by default, so a value set from code flows back to a bound
        /// source; the marker reads it together with IsSelectingAllowed.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(ListItemView), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ListItemView)bindable).UpdateSelectionMarker());

        /// <summary>
        /// It defaults to true; setting it to false hides the marker even for a selected row, while
        /// IsSelected keeps its value.
        /// </summary>
        public static readonly BindableProperty IsSelectingAllowedProperty = BindableProperty.Create(nameof(IsSelectingAllowed), typeof(bool), typeof(ListItemView), true,
            propertyChanged: (bindable, oldValue, newValue) => ((ListItemView)bindable).UpdateSelectionMarker());

        public static readonly BindableProperty IsSelectableProperty = BindableProperty.Create(nameof(IsSelectable), typeof(bool), typeof(ListItemView), true);

        public static readonly BindableProperty HasArrowProperty = BindableProperty.Create(nameof(HasArrow), typeof(bool), typeof(ListItemView), false,
            propertyChanged: (bindable, oldValue, newValue) => ((ListItemView)bindable)._arrowLabel.IsVisible = (bool)newValue);

        public static readonly BindableProperty ParameterViewProperty = BindableProperty.Create(nameof(ParameterView), typeof(View), typeof(ListItemView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ListItemView)bindable)._parameterContent.Content = (View)newValue);

        public static readonly BindableProperty ExtendedContentProperty = BindableProperty.Create(nameof(ExtendedContent), typeof(View), typeof(ListItemView), null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (ListItemView)bindable;
                control._extendedContent.Content = (View)newValue;
                control._extendedContent.IsVisible = newValue != null;
            });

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

        public ImageSource IconImage
        {
            get => (ImageSource)GetValue(IconImageProperty);
            set => SetValue(IconImageProperty, value);
        }

        public ICommand ClickItemCommand
        {
            get => (ICommand)GetValue(ClickItemCommandProperty);
            set => SetValue(ClickItemCommandProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public bool IsSelectingAllowed
        {
            get => (bool)GetValue(IsSelectingAllowedProperty);
            set => SetValue(IsSelectingAllowedProperty, value);
        }

        public bool IsSelectable
        {
            get => (bool)GetValue(IsSelectableProperty);
            set => SetValue(IsSelectableProperty, value);
        }

        public bool HasArrow
        {
            get => (bool)GetValue(HasArrowProperty);
            set => SetValue(HasArrowProperty, value);
        }

        /// <summary>
        /// This is a plain property, not a bindable one, so it can be set from code or a XAML
        /// attribute but not bound; it toggles the separator directly, and the separator starts
        /// visible.
        /// </summary>
        public bool HasSeparator
        {
            get => _separatorLine.IsVisible;
            set => _separatorLine.IsVisible = value;
        }

        public View ParameterView
        {
            get => (View)GetValue(ParameterViewProperty);
            set => SetValue(ParameterViewProperty, value);
        }

        public View ExtendedContent
        {
            get => (View)GetValue(ExtendedContentProperty);
            set => SetValue(ExtendedContentProperty, value);
        }

        /// <summary>
        /// Both IsSelected and IsSelectingAllowed call this, so the result is right whichever
        /// changes last; for example, IsSelected true with IsSelectingAllowed false keeps the
        /// marker hidden.
        /// </summary>
        private void UpdateSelectionMarker()
        {
            _selectionMarker.IsVisible = IsSelected && IsSelectingAllowed;
        }

        private void AddTapGesture()
        {
            // Later command changes stop here; the handler reads ClickItemCommand at tap time, so
            // it runs the current command without a second recognizer.
            if (_tapGesture != null)
            {
                return;
            }
            _tapGesture = new TapGestureRecognizer();
            _tapGesture.Tapped += (sender, e) =>
            {
                // The comparison with true skips the call both for a null command and for
                // CanExecute returning false; Execute receives a null parameter.
                if (ClickItemCommand?.CanExecute(null) == true)
                {
                    ClickItemCommand.Execute(null);
                }
            };
            GestureRecognizers.Add(_tapGesture);
        }
    }
}
