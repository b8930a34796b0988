/*
 * Builds a collapsible panel with a title in code: a header row with an optional control, a title
 * label and an arrow sits above a content area that starts hidden. Tapping the header flips
 * IsExpanded, which shows or hides the content and swaps the arrow image. Nothing expands until
 * IsExpandable is true, so set that flag before IsExpanded or the earlier write is dropped.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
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
            // A shadow is drawn on every platform except iOS.
            HasShadow = Device.RuntimePlatform != "iOS";
            
            StackLayout outerLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                BackgroundColor = Styles.CellBackgroundColor // background, gets slightly visible on rounded corners
            };
            
            // Column 0 is a fixed 10 units wide and holds the header control. Column 1 takes the
            // remaining width for the title, and column 2 sizes itself to the arrow.
            Grid headerGrid = new Grid()
            {
                Padding = Styles.HeaderCellContentPadding,
                HeightRequest = Styles.CellTitleHeight,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) }, // padding
                    new ColumnDefinition { Width = new GridLength(15, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(15, GridUnitType.Auto) },
                },
                BackgroundColor = Styles.CellTitleColor
            };

            // It starts hidden, so IsExpanded reads false until an expandable panel is opened.
            _cellContentView = new ContentView
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Padding = 5,
                IsVisible = false
            };
            
            outerLayout.Children.Add(headerGrid);
            outerLayout.Children.Add(_cellContentView);

            _header = new Label
            {
                TextColor = Styles.SecondaryDarkTextColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 18
            };
            
            headerGrid.Children.Add(_header, 1, 0);

            _headerControlView = new ContentView
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            headerGrid.Children.Add(_headerControlView, 0, 0);

            _arrowImage = new Image
            {
                HeightRequest = 18,
                WidthRequest = 18,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            headerGrid.Children.Add(_arrowImage, 2, 0);

            headerGrid.ColumnSpacing = 0;
            headerGrid.RowSpacing = 0;

            // The whole header row takes the tap. Both the command's can-execute check and the
            // IsExpanded setter depend on IsExpandable.
            headerGrid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { IsExpanded = !IsExpanded; }, () => IsExpandable)
            });

            Content = outerLayout;
            Padding = 0;
        }

        public View CellContentView
        {
            get => _cellContentView.Content;
            set => _cellContentView.Content = value;
        }

        public string Text
        {
            get => _header.Text;
            set => _header.Text = value;
        }

        /// <summary>
        /// Backed by the content area's visibility instead of a field, so the getter always matches
        /// what is on screen.
        /// </summary>
        public bool IsExpanded
        {
            get => _cellContentView.IsVisible;
            set
            {
                // Writes made while the panel is not expandable are ignored, and the content and
                // arrow stay as they were.
                if (IsExpandable)
                {
                    _cellContentView.IsVisible = value;
                    _arrowImage.Source = GetArrowImage(value);
                }
            }
        }

        public bool IsExpandable
        {
            get => _isExpandable;
            set
            {
                // Turning this on shows the arrow for the current state, for example pointing
                // right while the content is still hidden. Turning it off hides the arrow but
                // leaves the content as it was.
                _isExpandable = value;
                if (_isExpandable)
                {
                    _arrowImage.IsVisible = true;
                    _arrowImage.Source = GetArrowImage(IsExpanded);
                }
                else
                {
                    _arrowImage.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Maps true to the down-arrow image file and false to the right-arrow file.
        /// </summary>
        private static string GetArrowImage(bool isExpanded)
        {
            return isExpanded ? "arrow_down.png" : "arrow_right.png";
        }

        public View HeaderControlView
        {
            get => _headerControlView.Content;
            set => _headerControlView.Content = value;
        }
    }
}
