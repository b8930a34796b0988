/*
 * Implements an abstract circular slider control with a central button, built on Xamarin.Forms and
 * MR.Gestures touch events. A touch on the ring moves a status ball around an arc and turns its
 * angle into the integer Value. A change to Value from a binding moves the ball the other way,
 * from value to angle, unless a drag is in progress. Down records which area the gesture began in.
 * Panning and Up use that area to decide between dragging the value and raising the button click,
 * double-click and long-press commands. Subclasses must supply the ring background image and can
 * replace the other images and the arc geometry.
 */
using System;
using System.Windows.Input;
using MR.Gestures;
using Syrovio.Bt.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Point = Xamarin.Forms.Point;

namespace Syrovio.Bt.Core.Views.Common.Controls.Slider
{
    public abstract partial class RoundSliderBase : Xamarin.Forms.ContentView
    {
        /// <summary>
        /// Two-way, so drags write back to the bound source; every change repositions the ball
        /// through PropertyValueChanged.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(int), typeof(RoundSliderBase), 0, BindingMode.TwoWay, null, PropertyValueChanged, null, null, null);

        /// <summary>
        /// Changing either limit re-runs UpdateAngle with the current Value so the ball matches the
        /// new range.
        /// </summary>
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create("MaxValue", typeof(int), typeof(RoundSliderBase), 0, BindingMode.OneWay, null, LimitValueChanged, null, null, null);

        public static readonly BindableProperty MinValueProperty = BindableProperty.Create("MinValue", typeof(int), typeof(RoundSliderBase), 0, BindingMode.OneWay, null, LimitValueChanged, null, null, null);

        /// <summary>
        /// Each change re-renders the central button background through UpdateButton.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool), typeof(RoundSliderBase), true, BindingMode.TwoWay, null, PropertyIsCheckedChanged, null, null, null);

        public static readonly BindableProperty HasTextInMiddleProperty = BindableProperty.Create("HasTextInMiddle", typeof(bool), typeof(RoundSliderBase), true, defaultValueCreator: null);

        public static readonly BindableProperty HasTextInLevelStatusBallProperty = BindableProperty.Create("HasTextInLevelStatusBall", typeof(bool), typeof(RoundSliderBase), true, defaultValueCreator: null);

        /// <summary>
        /// Toggling dimming rebuilds the whole skin, which shows or hides the status ball and
        /// switches the ring image to the placeholder.
        /// </summary>
        public static readonly BindableProperty HasDimmingProperty = BindableProperty.Create("HasDimming", typeof(bool), typeof(RoundSliderBase), true, defaultValueCreator: null,
            propertyChanged: HasDimmingPropertyChanged);

        public static readonly BindableProperty ButtonClickedCommandProperty = BindableProperty.Create("ButtonClickedCommand", typeof(ICommand), typeof(RoundSliderBase));

        public static readonly BindableProperty ButtonDoubleClickedCommandProperty = BindableProperty.Create("ButtonDoubleClickedCommand", typeof(ICommand), typeof(RoundSliderBase));

        public static readonly BindableProperty ButtonLongPressStopCommandProperty = BindableProperty.Create("ButtonLongPressStopCommand", typeof(ICommand), typeof(RoundSliderBase));

        public static readonly BindableProperty ButtonLongPressStartCommandProperty = BindableProperty.Create("ButtonLongPressStartCommand", typeof(ICommand), typeof(RoundSliderBase));

        /// <summary>
        /// Half of the smaller layout side; it sizes the child elements and is passed to
        /// SliderUtils for hit testing.
        /// </summary>
        private double _controlRadix;

        private double _controlDiameter;

        private bool _isDragging;

        private double _levelBallAngleInDegree;

        private bool _isButtonPressed;

        private bool _isLongPressing;

        /// <summary>
        /// Area found on the single-touch Down; Panning and LongPressing use it, not the current
        /// touch, to decide whether to drag or treat the gesture as a button press.
        /// </summary>
        private ControlAreas _firstTouchArea;

        /// <summary>
        /// Last touch point in control coordinates, refreshed by every gesture handler before any
        /// hit test or angle calculation.
        /// </summary>
        private Point _touchPosition;

        private Point _controlCenterPosition;

        /// <summary>
        /// The only image a subclass must provide; it is shown as the ring background while
        /// HasDimming is true.
        /// </summary>
        protected abstract string ControlBackgroundImageSource { get; }

        protected virtual string CentralButtonPressedBackGroundImageSource => "buttonPressed.png";

        protected virtual string CentralButtonCheckedBackgroundImageSource => "buttonChecked.png";

        protected virtual string CentralButtonUnCheckedBackGroundImageSource => "buttonUnchecked.png";

        protected virtual string CentralButtonIconImageSource => "onofficon.png";

        protected virtual string LevelStatusBallBackgroundImageSource => "statusBall.png";

        protected virtual string PlaceholderBackgroundImageSource => "placeholder.png";

        /// <summary>
        /// When true together with IsCheckButton, IsChecked follows the value (checked above
        /// MinValue), and double-tap no longer toggles it.
        /// </summary>
        public bool LinkCenterButtonToValue { get; set; }

        public bool IsCheckButton { get; set; }

        /// <summary>
        /// The arc runs from StartingRotationAngle to StartingRotationAngle + MaxRotationAngle, by
        /// default 15 to 344 degrees, which leaves a 31 degree gap.
        /// </summary>
        protected virtual int MaxRotationAngle { get; } = 329;

        protected virtual int StartingRotationAngle { get; } = 15;

        /// <summary>
        /// Get-only and initialized to true, so every check of HasButton in this class sees true.
        /// </summary>
        protected bool HasButton { get; } = true;

        /// <summary>
        /// Gesture handlers are attached before the skin is set up, and the fixed font settings are
        /// applied before InitializeSkin picks which text or button is visible.
        /// </summary>
        protected RoundSliderBase()
        {
            InitializeComponent();
            ControlLayout.Up += OnUp;
            ControlLayout.Down += OnDown;
            ControlLayout.Panning += OnPanning;
            ControlLayout.DoubleTapped += OnDoubleTapped;
            ControlLayout.LongPressing += OnLongPressing;
            LevelStatusBallText.FontSize = 18;
            LevelStatusBallText.FontAttributes = FontAttributes.Bold;
            LevelStatusBallText.TextColor = Styles.BrandMainColor;
            ControlCentralText.FontSize = 40;
            ControlCentralText.FontAttributes = FontAttributes.Bold;
            ControlCentralText.TextColor = Styles.BrandMainColor;
            InitializeSkin();
        }

        private static void HasDimmingPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((RoundSliderBase)bindable).InitializeSkin();
        }

        /// <summary>
        /// The angle is stored in degrees; the setter ignores changes within double.Epsilon and
        /// otherwise moves the ball at once.
        /// </summary>
        protected double LevelBallAngleInDegree
        {
            get
            {
                return _levelBallAngleInDegree;
            }
            set
            {
                if (Math.Abs(_levelBallAngleInDegree - value) > double.Epsilon)
                {
                    _levelBallAngleInDegree = value;
                    UpdateStatusBall();
                }
            }
        }

        /// <summary>
        /// Setting a different value re-renders the button, so a press shows feedback as soon as
        /// Down fires.
        /// </summary>
        public bool IsButtonPressed
        {
            get
            {
                return _isButtonPressed;
            }
            set
            {
                if (_isButtonPressed != value)
                {
                    _isButtonPressed = value;
                    UpdateButton();
                }
            }
        }

        /// <summary>
        /// A change swaps the central button for the central text (and back) through OnIsDragging;
        /// while true, UpdateAngle ignores Value changes.
        /// </summary>
        public bool IsDragging
        {
            get
            {
                return _isDragging;
            }
            set
            {
                if (_isDragging != value)
                {
                    _isDragging = value;
                    OnIsDragging();
                }
            }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// The setter goes through SetValueInternally, the same path drags use, so
        /// PropertyValueChanged runs for code, bindings and gestures alike.
        /// </summary>
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValueInternally(value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public bool HasTextInMiddle
        {
            get { return (bool)GetValue(HasTextInMiddleProperty); }
            set { SetValue(HasTextInMiddleProperty, value); }
        }

        public bool HasTextInLevelStatusBall
        {
            get { return (bool)GetValue(HasTextInLevelStatusBallProperty); }
            set { SetValue(HasTextInLevelStatusBallProperty, value); }
        }

        public bool HasDimming
        {
            get { return (bool)GetValue(HasDimmingProperty); }
            set { SetValue(HasDimmingProperty, value); }
        }

        public ICommand ButtonClickedCommand
        {
            get { return (ICommand)GetValue(ButtonClickedCommandProperty); }
            set { SetValue(ButtonClickedCommandProperty, value); }
        }

        public ICommand ButtonLongPressStartCommand
        {
            get { return (ICommand)GetValue(ButtonLongPressStartCommandProperty); }
            set { SetValue(ButtonLongPressStartCommandProperty, value); }
        }

        public ICommand ButtonLongPressStopCommand
        {
            get { return (ICommand)GetValue(ButtonLongPressStopCommandProperty); }
            set { SetValue(ButtonLongPressStopCommandProperty, value); }
        }

        public ICommand ButtonDoubleClickedCommand
        {
            get { return (ICommand)GetValue(ButtonDoubleClickedCommandProperty); }
            set { SetValue(ButtonDoubleClickedCommandProperty, value); }
        }

        protected virtual void OnBallPositionChanged()
        {
        }

        /// <summary>
        /// The centre is refreshed on every layout, but sizes are recomputed only when the smaller
        /// side changes. For a 200 by 300 area the radius is 100, giving button 100, icon 60, text
        /// about 141.4 and ball 40, and then the ball is placed again.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            _controlCenterPosition = new Point(width * 0.5, height * 0.5);
            if (Math.Abs(_controlDiameter - Math.Min(height, width)) > double.Epsilon)
            {
                _controlDiameter = Math.Min(height, width);
                _controlRadix = _controlDiameter * 0.5;
                CentralButton.SetBounds(_controlRadix);
                CentralButtonIconImage.SetBounds(_controlRadix * 0.6);
                CentralButtonText.SetBounds(_controlRadix * Math.Sqrt(2));
                LevelStatusBall.SetBounds(_controlRadix * 0.4);
                UpdateStatusBall();
            }
        }

        /// <summary>
        /// While dragging with HasTextInMiddle, the central text replaces the button; when dragging
        /// ends, the text is hidden and the button reappears.
        /// </summary>
        private void OnIsDragging()
        {
            ControlCentralText.IsVisible = (IsDragging && HasTextInMiddle);
            CentralButton.IsVisible = HasButton && !ControlCentralText.IsVisible;
        }

        /// <summary>
        /// Without dimming, the status ball is hidden and the placeholder replaces the ring image.
        /// The button background starts as the checked image until UpdateButton runs.
        /// </summary>
        private void InitializeSkin()
        {
            ControlBackgroundImage.IsVisible = true;
            ControlCentralText.IsVisible = !HasButton;
            CentralButton.IsVisible = HasButton;
            LevelStatusBall.IsVisible = HasDimming;
            ControlBackgroundImage.Source = (HasDimming ? ControlBackgroundImageSource : PlaceholderBackgroundImageSource);
            CentralButtonIconImage.Source = CentralButtonIconImageSource;
            CentralButtonBackgroundImage.Source = CentralButtonCheckedBackgroundImageSource;
            LevelStatusBallBackgroundImage.Source = LevelStatusBallBackgroundImageSource;
        }

        /// <summary>
        /// The release position is captured first so the click test uses where the finger was
        /// lifted. The value is then written from that point before dragging ends, because
        /// UpdateAngle ignores updates while IsDragging is true.
        /// </summary>
        private void OnUp(object sender, DownUpEventArgs e)
        {
            UpdateTouchPosition(e);
            OnButtonClicked(e);
            OnLongPressed(e);
            if (IsDragging)
            {
                if (e.NumberOfTouches == 1 && HasDimming)
                {
                    UpdateValue();
                }
                IsDragging = false;
            }
        }

        /// <summary>
        /// Stop is raised only if a long-press start was raised earlier, so start and stop commands
        /// come in pairs.
        /// </summary>
        private void OnLongPressed(BaseGestureEventArgs e)
        {
            if (_isLongPressing &&
                e.NumberOfTouches == 1)
            {
                ButtonLongPressStopCommand?.Execute(null);
                _isLongPressing = false;
            }
        }

        /// <summary>
        /// The click command needs the press to have started on the button and a single touch at
        /// release. Releasing on the button always clears the pressed state.
        /// </summary>
        private void OnButtonClicked(BaseGestureEventArgs e)
        {
            if (GetAreaInTouchPosition() == ControlAreas.MiddleButton)
            {
                if (IsButtonPressed &&
                    e.NumberOfTouches == 1)
                {
                    ButtonClickedCommand?.Execute(null);
                }

                IsButtonPressed = false;
            }
        }

        /// <summary>
        /// Only single-touch gestures start an interaction. A press on the button just marks it
        /// pressed. A press on the ring jumps straight to the touched angle without AddaptAngle, so
        /// a tap can move the ball across more than 180 degrees.
        /// </summary>
        private void OnDown(object sender, DownUpEventArgs e)
        {
            if (e.NumberOfTouches == 1)
            {
                UpdateTouchPosition(e);
                _firstTouchArea = GetAreaInTouchPosition();
                switch (_firstTouchArea)
                {
                    case ControlAreas.MiddleButton:
                        {
                            if (!HasButton)
                            {
                                break;
                            }

                            IsButtonPressed = true;
                            return;
                        }
                    case ControlAreas.Slider:
                        UpdateValue(adapt: false);
                        break;
                }
            }
        }

        /// <summary>
        /// Dragging begins only if the gesture started on the ring and dimming is on, so a pan that
        /// starts on the button never changes the value.
        /// </summary>
        private void OnPanning(object sender, PanEventArgs e)
        {
            if (e.NumberOfTouches == 1 && HasDimming)
            {
                UpdateTouchPosition(e);
                if (_firstTouchArea == ControlAreas.Slider)
                {
                    IsDragging = true;
                }
                if (IsDragging)
                {
                    UpdateValue();
                }
            }
        }

        /// <summary>
        /// The long-press start command needs dimming on and the gesture to have begun on the
        /// button; it sets the flag that OnLongPressed later clears.
        /// </summary>
        private void OnLongPressing(object sender, LongPressEventArgs e)
        {
            if (e.NumberOfTouches == 1 && HasDimming)
            {
                UpdateTouchPosition(e);
                if (HasButton &&
                    _firstTouchArea == ControlAreas.MiddleButton)
                {
                    ButtonLongPressStartCommand?.Execute(null);
                    _isLongPressing = true;
                }
            }
        }

        /// <summary>
        /// The hit test uses the double-tap's own position, not _firstTouchArea; IsChecked is
        /// toggled only for an unlinked check button.
        /// </summary>
        private void OnDoubleTapped(object sender, TapEventArgs e)
        {
            if (e.NumberOfTouches == 1)
            {
                UpdateTouchPosition(e);
                if (HasButton &&
                    GetAreaInTouchPosition() == ControlAreas.MiddleButton)
                {
                    ButtonDoubleClickedCommand?.Execute(null);
                    if (IsCheckButton &&
                        !LinkCenterButtonToValue)
                    {
                        IsChecked = !IsChecked;
                    }
                }
            }
        }

        private void UpdateTouchPosition(BaseGestureEventArgs e)
        {
            _touchPosition = GetTouchPosition(e);
        }

        /// <summary>
        /// Falls back to (0, 0) when the event carries no touch list.
        /// </summary>
        private static Point GetTouchPosition(BaseGestureEventArgs eventArgs)
        {
            return eventArgs.Touches?[0] ?? new Point();
        }

        private double GetTouchDegrees()
        {
            return SliderUtils.GetTouchDegrees(_touchPosition, _controlCenterPosition);
        }

        private ControlAreas GetAreaInTouchPosition()
        {
            return SliderUtils.GetAreaInPosition(_touchPosition, _controlCenterPosition, _controlRadix, HasDimming, HasButton);
        }

        /// <summary>
        /// Normalizes against MinValue and MaxValue through SliderUtils, with acceptOff set, and
        /// truncates the result to int.
        /// </summary>
        private int NormalizeValue(int value)
        {
            return (int)SliderUtils.NormalizeValue(value, MinValue, MaxValue, acceptOff: true);
        }

        /// <summary>
        /// Uses the arc limits as the range, 15 to 344 degrees by default.
        /// </summary>
        private double NormalizeAngle(double value)
        {
            return SliderUtils.NormalizeValue(value, StartingRotationAngle, StartingRotationAngle + MaxRotationAngle);
        }

        /// <summary>
        /// Value units per degree of arc; with Min 0, Max 100 and 329 degrees this is about 0.304.
        /// </summary>
        private double Ratio
        {
            get { return (double) (MaxValue - MinValue)/MaxRotationAngle; }
        }

        /// <summary>
        /// The value falls as the angle grows: the arc start maps to MaxValue. With Min 0 and Max
        /// 100, angle 180 gives 100 - (int)(0.304 * 165) = 100 - 50 = 50.
        /// </summary>
        private int ValueFromAngle(double angleInDegree)
        {
            return MaxValue - (int)(Ratio * (angleInDegree - StartingRotationAngle));
        }

        /// <summary>
        /// Inverse of ValueFromAngle without the int truncation: value 50 with Min 0 and Max 100
        /// gives 50 / 0.304 + 15, about 179.5 degrees.
        /// </summary>
        private double AngleFromValue(int value)
        {
            return (MaxValue - value)/Ratio + StartingRotationAngle;
        }

        private static void PropertyIsCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ToSlider(bindable).UpdateButton();
        }

        /// <summary>
        /// UpdateStatusBall is called even when UpdateAngle skipped the angle during a drag, so the
        /// ball stays placed at the angle the drag set.
        /// </summary>
        private static void PropertyValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            RoundSliderBase slider = ToSlider(bindable);
            slider.UpdateAngle((int)newValue);
            slider.UpdateStatusBall();
        }

        private static void LimitValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            RoundSliderBase slider = ToSlider(bindable);
            slider.UpdateAngle(slider.Value);
        }

        private static RoundSliderBase ToSlider(BindableObject bindable)
        {
            return (RoundSliderBase)bindable;
        }

        /// <summary>
        /// A check button shows its checked or unchecked image and dims to 0.7 opacity while
        /// pressed; a plain button switches between the pressed and unchecked images.
        /// </summary>
        private void UpdateButton()
        {
            if (!HasButton)
            {
                return;
            }

            if (IsCheckButton)
            {
                CentralButtonBackgroundImage.Source = IsChecked ? CentralButtonCheckedBackgroundImageSource : CentralButtonUnCheckedBackGroundImageSource;
                CentralButton.Opacity = (IsButtonPressed ? 0.7 : 1);
            }
            else
            {
                CentralButtonBackgroundImage.Source = IsButtonPressed ? CentralButtonPressedBackGroundImageSource : CentralButtonUnCheckedBackGroundImageSource;
            }
        }

        /// <summary>
        /// The ball sits at three quarters of the radius. Because cos(90° - a) = sin(a), X is
        /// sin(a) times radius and Y is cos(a) times radius, with Y growing downward. So 0 degrees
        /// is straight below the centre and 90 degrees is to its right.
        /// </summary>
        private void UpdateStatusBall()
        {
            if (!HasDimming)
            {
                return;
            }
            var radius = _controlRadix * 0.75;
            var angle = LevelBallAngleInDegree.ConvertToRadians();
            var fAngle = Math.PI / 2 - angle;
            LevelStatusBall.TranslationX = Math.Cos(fAngle) * radius;
            LevelStatusBall.TranslationY = Math.Sin(fAngle) * radius;
            OnBallPositionChanged();
        }

        /// <summary>
        /// Skipped while dragging so a Value write-back cannot fight the finger. Otherwise the
        /// value is normalized, turned into an angle and normalized again, and a linked check
        /// button becomes checked only above MinValue.
        /// </summary>
        private void UpdateAngle(int newValue)
        {
            
            if (!IsDragging)
            {
                int validValue = NormalizeValue(newValue);
                double angle = AngleFromValue(validValue);
                LevelBallAngleInDegree = NormalizeAngle(angle);
                if (LinkCenterButtonToValue && IsCheckButton)
                {
                    IsChecked = validValue > MinValue;
                }
            }
        }

        /// <summary>
        /// The touch angle is normalized and, on a drag, adapted before the value is set. The raw
        /// angle is then assigned to the ball, so the ball follows the finger smoothly while Value
        /// moves in whole steps.
        /// </summary>
        private void UpdateValue(bool adapt = true)
        {
            double levelBallAngleInDegree = GetTouchDegrees();
            double rAngle = NormalizeAngle(levelBallAngleInDegree);

            if (adapt)
            {
                rAngle = AddaptAngle(rAngle);
            }
            SetValueInternally(ValueFromAngle(rAngle));
            LevelBallAngleInDegree = rAngle;
        }

        /// <summary>
        /// A jump of more than 180 degrees from the current ball angle means the finger crossed the
        /// gap. The angle then snaps to whichever arc end the ball was nearer: with the defaults
        /// the threshold is 164 + 15 = 179, so a ball at 340 touched at 20 goes to 344.
        /// </summary>
        private double AddaptAngle(double angle)
        {
            if (Math.Abs(LevelBallAngleInDegree - angle) > 180)
            {
                angle = LevelBallAngleInDegree > MaxRotationAngle / 2 + StartingRotationAngle
                            ? StartingRotationAngle + MaxRotationAngle
                            : StartingRotationAngle;

            }
            return angle;
        }

        private void SetValueInternally(int value)
        {
            SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Text must not be null, since its Length is read. Fewer than 6 characters use size 60,
        /// others 40, so "100%" is drawn at 60.
        /// </summary>
        protected void SetSliderCentralText(string text)
        {
            ControlCentralText.FontSize = text.Length < 6 ? 60 : 40;
            ControlCentralText.Text = text;
        }

        /// <summary>
        /// Sizes are 20 below 5 characters, 18 at exactly 5 and 15 from 6 up. Visibility is
        /// reapplied from HasTextInLevelStatusBall on every call.
        /// </summary>
        protected void SetLevelStatusBallText(string text)
        {
            if (text.Length < 5)
            {
                LevelStatusBallText.FontSize = 20;
            }
            else if (text.Length < 6)
            {
                LevelStatusBallText.FontSize = 18;
            }
            else
            {
                LevelStatusBallText.FontSize = 15;
            }
            LevelStatusBallText.Text = text;
            LevelStatusBallText.IsVisible = HasTextInLevelStatusBall;
        }

        /// <summary>
        /// Sizes are 60 below 5 characters, 40 for 5 or 6, and 25 from 7 up, so "ON" uses 60 and
        /// "Standby" uses 25.
        /// </summary>
        protected void SetCentralButtonText(string text)
        {
            if (text.Length < 5)
            {
                CentralButtonText.FontSize = 60;
            }
            else if (text.Length < 7)
            {
                CentralButtonText.FontSize = 40;
            }
            else
            {
                CentralButtonText.FontSize = 25;
            }
            CentralButtonText.Text = text;
        }
    }
}
