/*
 * Builds a framed panel made of a title row over a content area that starts hidden. The title row
 * holds an optional header control, a title label and an arrow image. A tap on the row flips
 * IsExpanded. IsExpandable gates every change to IsExpanded and controls whether the arrow is
 * shown, so it must be set true before expansion can happen. Text goes through a bindable property
 * whose change callback updates the label. CellContentView and HeaderControlView only swap the
 * inner views of two wrapper ContentViews.
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class GroupContentView : Frame
    {
        private readonly Image _arrowImage;
        private readonly ContentView _cellContentView;
        private readonly Label _header;
        private readonly ContentView _headerControlView;
        private bool _isExpandable;

        public GroupContentView()
        {
            // Shadow is drawn on every platform except iOS.
            HasShadow = Device.RuntimePlatform != "iOS";
            // Zero spacing keeps the title row and the content area touching when the content is
            // shown.
            var stackLayout = new StackLayout
                              {
                                  Orientation = StackOrientation.Vertical,
                                  Spacing = 0,
                                  BackgroundColor = Styles.CellBackgroundColor
                              };
            // Column 0 is a fixed 10-unit slot for the header control, column 1 takes the
            // remaining width for the title, and column 2 sizes to the arrow.
            var titleGrid = new Grid
                            {
                                Padding = Styles.HeaderCellContentPadding,
                                HeightRequest = Styles.CellTitleHeight,
                                ColumnDefinitions = new ColumnDefinitionCollection
                                                    {
                                                        new ColumnDefinition {Width = new GridLength(10, GridUnitType.Absolute)},
                                                        new ColumnDefinition {Width = new GridLength(15, GridUnitType.Star)},
                                                        new ColumnDefinition {Width = new GridLength(15, GridUnitType.Auto)}
                                                    },
                                BackgroundColor = Styles.CellTitleColor
                            };
            // Starts hidden, so IsExpanded reads false until it is set while the panel is
            // expandable.
            _cellContentView = new ContentView
                               {
                                   VerticalOptions = LayoutOptions.Center,
                                   HorizontalOptions = LayoutOptions.End,
                                   Padding = 5,
                                   IsVisible = false
                               };
            stackLayout.Children.Add(titleGrid);
            stackLayout.Children.Add(_cellContentView);

            // Title
            _header = new Label
                      {
                          TextColor = Styles.SecondaryDarkTextColor,
                          VerticalOptions = LayoutOptions.Center,
                          HorizontalOptions = LayoutOptions.FillAndExpand,
                          FontSize = 18
                      };
            // The title goes in column 1, between the header control and the arrow.
            titleGrid.Children.Add(_header, 1, 0);
            _headerControlView = new ContentView
                                 {
                                     HorizontalOptions = LayoutOptions.Start,
                                     VerticalOptions = LayoutOptions.Center
                                 };
            // The header control is squeezed into the 10-unit column 0.
            titleGrid.Children.Add(_headerControlView, 0, 0);
            _arrowImage = new Image
                          {
                              HeightRequest = 18,
                              WidthRequest = 18,
                              VerticalOptions = LayoutOptions.Center,
                              HorizontalOptions = LayoutOptions.Center
                          };
            // The arrow has no image until IsExpandable or IsExpanded assigns one.
            titleGrid.Children.Add(_arrowImage, 2, 0);
            titleGrid.ColumnSpacing = 0;
            titleGrid.RowSpacing = 0;
            // The tap flips IsExpanded. Even if the tap gets through, the IsExpanded setter
            // ignores the change while IsExpandable is false.
            var tapGestureRecognizer = new TapGestureRecognizer
                                       {
                                           Command = new Command(() => IsExpanded = !IsExpanded, () => IsExpandable)
                                       };
            titleGrid.GestureRecognizers.Add(tapGestureRecognizer);
            Content = stackLayout;
            Padding = 0;
        }

        /// <summary>
        /// A null value is stored as empty text, and the label is hidden whenever the text is
        /// empty. For example, setting "Details" and then null leaves the label hidden with empty
        /// text.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(GroupContentView), string.Empty, BindingMode.OneWay,
                                    propertyChanged: (bindable, oldValue, newValue) =>
                                                     {
                                                         if (newValue == null)
                                                             newValue = string.Empty;
                                                         var control = (GroupContentView) bindable;
                                                         control._header.Text = (string) newValue;
                                                         control._header.IsVisible = ((string) newValue).Length != 0;
                                                     });

        /// <summary>
        /// Assigning a view places it inside the wrapper that expansion shows and hides. It does
        /// not change whether that wrapper is visible.
        /// </summary>
        public View CellContentView
        {
            get => _cellContentView.Content;

            set => _cellContentView.Content = value;
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);

            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// The panel's state is the visibility of the content wrapper itself, so nothing else
        /// records whether it is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get => _cellContentView.IsVisible;
            set
            {
                // While the panel is not expandable, assignments have no effect, including
                // attempts to collapse it.
                if (!IsExpandable) return;

                _cellContentView.IsVisible = value;
                _arrowImage.Source = GetArrowImage(value);
            }
        }

        /// <summary>
        /// Turning this off hides only the arrow. Content that is already expanded stays visible
        /// and can no longer be collapsed until this is turned back on.
        /// </summary>
        public bool IsExpandable
        {
            get=> _isExpandable;
            set
            {
                _isExpandable = value;
                if (_isExpandable)
                {
                    _arrowImage.IsVisible = true;
                    // The arrow is refreshed so that it matches the current expanded state.
                    _arrowImage.Source = GetArrowImage(IsExpanded);
                }
                else
                {
                    _arrowImage.IsVisible = false;
                }
            }
        }

        private static string GetArrowImage(bool isExpanded)
        {
            // A down arrow marks an expanded panel and a right arrow a collapsed one.
            return isExpanded ? "arrow_down.png" : "arrow_right.png";
        }

        public View HeaderControlView
        {
            get => _headerControlView.Content;
            set => _headerControlView.Content = value;
        }
    }
}
