/*
 * A round color picker that turns a single touch into polar coordinates around the control's
 * center and then into a color, written as a number to the two-way bindable ColorNumber. The angle
 * and the distance as a fraction of the radius, capped at 1, are the shared state. A change to
 * ColorNumber goes the other way: number to color to disk coordinates, but only while no drag is
 * running. UpdateStatusBall then moves the ball to those coordinates and tints the border and the
 * ball fill. Ball offsets are zero until LayoutChildren has set the radius.
 */
using System;
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Controls.Slider
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ColorSlider
    {
        public ColorSlider ()
        {
            InitializeComponent ();

            ControlLayout.Panning += OnPanning;
            ControlLayout.Down    += OnDown;
            ControlLayout.Up      += OnUp;

            // The radius is still zero here, so the ball stays at the center.
            UpdateStatusBall ();
        }

        protected override void LayoutChildren (double x, double y, double width, double height)
        {
            base.LayoutChildren (x, y, width, height);

            // The sizes are recomputed only when the smaller side changes.
            if ( Math.Abs (_controlDiameter - Math.Min (height, width)) < Double.Epsilon)
            {
                return;
            }
            // The smaller side is used so the disk fits. For example, 300x200 gives diameter 200,
            // radius 100 and center (100,100).
            _controlDiameter       = Math.Min (height, width);
            _controlRadix          = _controlDiameter * 0.5;
            _controlCenterPosition = new Point (_controlRadix, _controlRadix);
            // Passes a tenth of the diameter, which is 20 in that example.
            LevelStatusBall.SetBounds (_controlDiameter * 0.1);
            UpdateStatusBall ();
        }

        private void OnDown (object sender, MR.Gestures.DownUpEventArgs downUpEventArgs)
        {
            if ( downUpEventArgs.NumberOfTouches != 1 )
            {
                return;
            }

            // A drag starts only when the stored distance lies within the disk.
            if ( _currentRelativeDistanceFromCenter <= 1 )
            {
                IsDragging = true;
            }
        }

        private void OnUp (object sender, MR.Gestures.DownUpEventArgs e)
        {
            if ( IsDragging )
            {
                if ( e.NumberOfTouches != 1 )
                {
                    return;
                }
                // The final touch is committed while IsDragging is still true. The ColorNumber
                // echo is then skipped by UpdateController, so the exact finger position is not
                // replaced by coordinates derived back from the color.
                UpdatePositions (e.Touches[0]);

                SetColorNumberInternally (ColorUtil.ColorToColorNumber (ColorUtil.GetColorFromDiskCordinates (CurrentAngleInDegree, _currentRelativeDistanceFromCenter)), true);

                UpdateStatusBall ();
            }

            // Clearing this also makes the border transparent through the IsDragging setter.
            IsDragging = false;
        }

        private void OnPanning (object sender, MR.Gestures.PanEventArgs e)
        {
            if ( e.NumberOfTouches != 1 )
            {
                return;
            }

            UpdatePositions (e.Touches[0]);

            UpdateStatusBall ();

            // This raises PropertyColorNumberChanged. While dragging, UpdateController ignores it.
            SetColorNumberInternally (ColorUtil.ColorToColorNumber (ColorUtil.GetColorFromDiskCordinates (CurrentAngleInDegree, _currentRelativeDistanceFromCenter)), true);
        }

        #region fields

        private double _currentAngleInRadians;

        private double _currentRelativeDistanceFromCenter;

        private int _currentAngleInDegree;

        private double _controlDiameter;
        private double _controlRadix;

        private bool _isDragging;

        private Point _touchPosition;
        private Point _controlCenterPosition;

        #endregion

        /// <summary>
        /// The setter reacts only to real changes, and clears the border color when a drag ends.
        /// </summary>
        private bool IsDragging
        {
            get { return _isDragging; }
            set
            {
                if ( _isDragging != value )
                {
                    _isDragging = value;
                    if ( !value )
                    {
                        ControlBackgroundImage.BorderColor = Color.Transparent;
                    }
                }
            }
        }

        /// <summary>
        /// The radians are kept in step with the degrees so UpdateStatusBall can use Cos and Sin
        /// directly.
        /// </summary>
        private int CurrentAngleInDegree
        {
            get { return _currentAngleInDegree; }
            set
            {
                _currentAngleInDegree = value;
                _currentAngleInRadians = SliderUtils.ConvertToRadians ( value );
            }
        }

        private double CurrentAbsoluteDistanceFromCenter
        {
            // For example, a relative distance of 0.5 with radius 100 gives 50.
            get { return _currentRelativeDistanceFromCenter * _controlRadix; }
        }

        public int ColorNumber
        {
            get { return ( int ) GetValue ( ColorNumberProperty ); }
            set
            {
                // Code writes go through the same SetValue path as touch input, so they also
                // trigger the property-changed callback.
                SetColorNumberInternally ( value, false );
            }
        }

        #region Bindable Properties


        /// <summary>
        /// The default is -1, and binding is two-way so touch selections flow back to the source.
        /// </summary>
        public static readonly BindableProperty ColorNumberProperty =
            BindableProperty.Create (
                nameof ( ColorNumber ),
                typeof ( int ),
                typeof ( ColorSlider ),
                -1,
                BindingMode.TwoWay,
                propertyChanged : PropertyColorNumberChanged );


        #endregion


        /// <summary>
        /// Called from the viewmodel using <see cref="ColorNumberProperty"/>
        /// </summary>
        private static void PropertyColorNumberChanged ( BindableObject bindable, object oldValue, object newValue )
        {
            var color = ColorUtil.ColorNumberToColor ( ( int ) newValue );
            UpdateController ( bindable, color );
        }

        private static void UpdateController ( BindableObject bindable, Color color )
        {
            var colorSlider = ( ColorSlider ) bindable;

            // While the finger is down, outside updates are ignored so the ball does not jump away
            // from it.
            if ( !colorSlider.IsDragging )
            {
                var cordinates = ColorUtil.GetDiskCordinatesFromColor ( color );
                colorSlider.CurrentAngleInDegree = cordinates.Item1;
                colorSlider._currentRelativeDistanceFromCenter = cordinates.Item2;

                colorSlider.ControlBackgroundImage.BorderColor = color;
                colorSlider.LevelStatusBallBackgroundImage.FillColor = color;
                colorSlider.UpdateStatusBall ();
            }

        }

        private void SetColorNumberInternally ( int colorNumber, bool force = true )
        {
            SetValue ( ColorNumberProperty, colorNumber );
        }

        private void UpdateStatusBall ()
        {
            // Distances above 1 leave the ball where it is.
            if ( !( _currentRelativeDistanceFromCenter <= 1 ) )
            {
                return;
            }

            var statusBallColor = ColorUtil.GetColorFromDiskCordinates ( CurrentAngleInDegree, _currentRelativeDistanceFromCenter );

            ControlBackgroundImage.BorderColor = statusBallColor;
            LevelStatusBallBackgroundImage.FillColor = statusBallColor;
            // These offsets are measured from the center. Angle 90° at distance 50 gives X≈0 and
            // Y=50.
            LevelStatusBall.TranslationX = Math.Cos ( _currentAngleInRadians ) * CurrentAbsoluteDistanceFromCenter;
            LevelStatusBall.TranslationY = Math.Sin ( _currentAngleInRadians ) * CurrentAbsoluteDistanceFromCenter;
        }

        private void UpdatePositions ( Point position )
        {
            _touchPosition = NormalizePosition ( position );

            // For example, a touch at (250,100) with center (100,100) and radius 100 gives 1.5,
            // which is capped to 1.
            _currentRelativeDistanceFromCenter = Math.Min ( 1, _touchPosition.Distance ( _controlCenterPosition ) / _controlRadix );

            CurrentAngleInDegree = ( int ) SliderUtils.GetTouchDegrees ( _touchPosition, _controlCenterPosition, true, false );
        }

        private Point NormalizePosition ( Point value )
        {
            // The point is returned unchanged. The distance stored here is recomputed by
            // UpdatePositions.
            _currentRelativeDistanceFromCenter = ( value.Distance ( _controlCenterPosition ) / _controlRadix );

            if ( _currentRelativeDistanceFromCenter > 1 )
            {
                _currentRelativeDistanceFromCenter = 1;
            }

            return value;
        }

    }
}
