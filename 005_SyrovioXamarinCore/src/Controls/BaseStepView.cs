/*
 * Provides the abstract card for one step of a multi-step flow. It is a framed panel with four
 * parts: a title bar bound to Title, a description bound to DescriptionMessage, a slot for content
 * supplied by a subclass, and a Skip button bound to SkipCommand and ShowSkipButton. The bindings
 * resolve against the BindingContext, which must expose those BaseStepViewModel members. Setting
 * State moves the card between shown-collapsed, shown-expanded and hidden by toggling this grid
 * and the inner content slot.
 */
using Syrovio.Xamarin.Core.Resources;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
{
    public abstract class BaseStepView : Grid
    {
        private readonly ContentView _contentView;
        private readonly Button _skipButton;

        protected BaseStepView()
        {
            // HasShadow is off on iOS only, and every other platform draws the frame shadow.
            var frame = new Frame
            {
                Padding = 0,
                HasShadow = Device.RuntimePlatform != Device.iOS,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    BackgroundColor = Styles.CellBackgroundColor,
                    Children =
                    {
                        new Grid
                        {
                            Padding = 0,
                            BackgroundColor = Styles.CellTitleColor,
                            HeightRequest = Styles.CellTitleHeight,
                            Children =
                            {
                                new ContentView
                                {
                                    Padding = Styles.SelectableCellContentPadding,
                                    Content = new Label
                                    {
                                        VerticalTextAlignment = TextAlignment.Center,
                                        TextColor = Styles.MainDarkTextColor
                                    }.Bind(Label.TextProperty, nameof(BaseStepViewModel.Title))
                                }.Row(0).Column(0),
                            }
                        },
                        new Grid
                        {
                            Padding = Styles.SelectableCellContentPadding,
                            RowDefinitions = {new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)}, new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)}, new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)}, new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)}},
                            Children =
                            {
                                new Label
                                {
                                    // Four auto-height rows are declared, but nothing is placed in
                                    // row 0, so the description, content slot and Skip button fill
                                    // rows 1 to 3.
                                    TextColor = Styles.SecondaryDarkTextColor,
                                }.Bind(Label.TextProperty, nameof(BaseStepViewModel.DescriptionMessage)).Row(1).Column(0),
                                _contentView = new ContentView().Row(2).Column(0),
                                _skipButton = new Button {Text = "Skip", HorizontalOptions = LayoutOptions.End, IsVisible = false}.Row(3).Column(0)
                                    .Bind(Button.CommandProperty, nameof(BaseStepViewModel.SkipCommand)).Bind(IsVisibleProperty, nameof(BaseStepViewModel.ShowSkipButton)),
                            }
                        },
                    }
                }
            };

            this.Padding = 0;
            this.Children.Add(frame);
        }

        /// <summary>
        /// Closed keeps the title bar shown but hides the content slot, and Opened shows both.
        /// Hidden hides the whole card and leaves the slot's own flag as it was, so going back to
        /// Closed or Opened sets that flag again. Any other value throws
        /// ArgumentOutOfRangeException after _state has already been stored.
        /// </summary>
        public virtual StepState State
        {
            get => _state;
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
                        throw new System.ArgumentOutOfRangeException();
                }
            }
        }


        /// <summary>
        /// Reads and writes the inner slot rather than this grid's children, so a subclass's step
        /// body sits between the description and the Skip button and is hidden while State is
        /// Closed.
        /// </summary>
        public View Content
        {
            get => _contentView.Content;
            set => _contentView.Content = value;
        }

        /// <summary>
        /// Backing field for State; writing it directly skips the visibility changes made in the
        /// setter.
        /// </summary>
        protected StepState _state;
    }
}
