/*
 * Builds a step card in code: a frame, shadowed except on iOS, holding a title bar above a padded
 * grid with the description, a slot for step content and a Skip button. Text, command and button
 * visibility come from bindings on the card's binding context. The State property shows or hides
 * the whole card or just its content slot, and subclasses fill that slot through Content.
 */
using System;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public abstract class BaseStepView : Grid
    {
        private readonly ContentView _contentView;
        private readonly Button _skipButton;
        protected StepState _state;

        protected BaseStepView()
        {
            var mainFrame = new Frame
            {
                Padding = 0d,
                HasShadow = Device.RuntimePlatform != Device.iOS
            };

            var innerContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                BackgroundColor = Styles.CellBackgroundColor
            };

            var titleGrid = new Grid
            {
                Padding = 0,
                BackgroundColor = Styles.CellTitleColor,
                HeightRequest = Styles.CellTitleHeight
            };
            innerContent.Children.Add(titleGrid);

            var titleContent = new ContentView {Padding = Styles.SelectableCellContentPadding};
            titleGrid.Children.Add(titleContent, 0, 0);

            var titleLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Styles.MainDarkTextColor
            };
            titleContent.Content = titleLabel;

            // There are four auto-height rows, and row 0 is left empty, so the description,
            // content and button occupy rows 1 to 3.
            var contentGrid = new Grid
            {
                Padding = Styles.SelectableCellContentPadding,
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)}
                }
            };
            innerContent.Children.Add(contentGrid);

            var commentLabel = new Label
            {
                TextColor = Styles.SecondaryDarkTextColor
            };
            contentGrid.Children.Add(commentLabel, 0, 1);

            _contentView = new ContentView();
            contentGrid.Children.Add(_contentView, 0, 2);

            // The button starts hidden and stays so until the ShowSkipButton binding supplies a
            // value.
            _skipButton = new Button
            {
                Text = "Skip",
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false
            };
            contentGrid.Children.Add(_skipButton, 0, 3);

            // These paths resolve against the binding context this card inherits, so that object
            // needs Title, DescriptionMessage, SkipCommand and ShowSkipButton members.
            titleLabel.SetBinding(Label.TextProperty, "Title");
            commentLabel.SetBinding(Label.TextProperty, "DescriptionMessage");
            _skipButton.SetBinding(Button.CommandProperty, "SkipCommand");
            _skipButton.SetBinding(IsVisibleProperty, "ShowSkipButton");

            // add main content to main 
            Padding = 0d;
            mainFrame.Content = innerContent;
            Children.Add(mainFrame);
        }

        /// <summary>
        /// Closed keeps the title and description visible but hides the content slot, and Opened
        /// shows both. Hidden hides the whole card and leaves the slot's own visibility as it was,
        /// so the next Closed or Opened sets it again. Any other enum value throws.
        /// </summary>
        public virtual StepState State
        {
            get { return _state; }
            set
            {
                _state = value;
                switch (_state)
                {
                    case StepState.Closed:
                        IsVisible = true;
                        _contentView.IsVisible = false;
                        break;
                    case StepState.Opened:
                        IsVisible = true;
                        _contentView.IsVisible = true;
                        break;
                    case StepState.Hidden:
                        IsVisible = false;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Forwards to the inner content view, so assigned content lands in row 2 and follows the
        /// State visibility rules.
        /// </summary>
        public View Content
        {
            get { return _contentView.Content; }
            set { _contentView.Content = value; }
        }
    }
}
