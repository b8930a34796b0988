/*
 * Draws a vertical bar as one colored TextView whose height and label show a value on a 0–100
 * scale, and lets the user change that value by dragging or by tapping near the bar's top or
 * bottom. Drag and tap positions are raw screen Y coordinates. They are mapped against a vertical
 * range that SetHeightAndText or OnScroll measures on first use and then caches. Height, label and
 * background alpha are all derived from that range. Each user change goes out through valueChange,
 * and OnTouchEvent raises OnScrollFinished when a gesture ends. While dragging or tapping, values
 * outside LimitedMinValue..LimitedMaxValue that are not DefaultValue are painted dark red.
 */
namespace Syrovio.T4TField.Droid.Controls
{
    using System;
    using Android.Graphics;
    using Android.Views;
    using Android.Widget;

    public class BarIndicator : LinearLayout, GestureDetector.IOnGestureListener
    {
        private GestureDetector gestureDetector;

        private TextView textBar;

        private string id;

        /// <summary>
        /// Base color of the bar; GetColor combines its RGB with a computed alpha while the bar is
        /// enabled.
        /// </summary>
        private Android.Graphics.Color Color;

        /// <summary>
        /// Nothing in this class assigns it, so it stays 0; the low-value branches below compare
        /// against it.
        /// </summary>
        private int _MinValue;
        /// <summary>
        /// Screen position of the text bar, filled once on first use; while it is null, min_y and
        /// max_y are both 0.
        /// </summary>
        private int[] loc;
        /// <summary>
        /// Screen Y bounds of the active range: max_y is the bar's on-screen top when first
        /// measured, and min_y lies the bar's Top offset plus one line height above it, so the
        /// range spans Top + LineHeight pixels.
        /// </summary>
        private int min_y;
        private int max_y;

        /// <summary>
        /// Receives each value the user sets by dragging or tapping; it is invoked without a null
        /// check, so it must be assigned before the user interacts.
        /// </summary>
        public Action<int> valueChange;

        public Action OnScrollFinished;
        private bool isValid;
        private bool isEnabled;
        /// <summary>
        /// Fixes the scale, so a bar filling the whole range stands for 100.
        /// </summary>
        private int _MaxValue = 100;
        private int current = 100;


        public int Current
        {
            get { return current; }
            set
            {
                current = value;

                // Redraws only while valid, so an invalid bar keeps its cleared label.
                if (IsValid)
                {
                    this.SetHeightAndText(this.MeasuredWidth);
                }
            }
        }

        public int LimitedMinValue { get; set; }
        public int LimitedMaxValue { get; set; }
        public int DefaultValue { get; set; }

        public bool IsValid
        {
            get
            {
                return isValid;
            }

            set
            {
                isValid = value;

                // Going invalid blanks the label and grays the bar; going valid redraws from
                // current at the measured width.
                if (isValid == false)
                {
                    this.NotValidBarValue();
                }
                else
                {
                    this.SetHeightAndText(this.MeasuredWidth);
                }
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                this.isEnabled = value;
                if (this.isEnabled == true)
                {
                    EnableBar();
                }
                else
                {
                    DisableBar();
                }
            }
        }

        public BarIndicator(Android.Content.Context context, string automationId, int currentValue, int min, int max, int defaultValue, bool isBarEnabled, bool isValid, Android.Graphics.Color color) : base(context)
        {
            // Bottom gravity keeps the text bar at the layout's bottom edge, so a taller bar grows
            // upward.
            SetGravity(GravityFlags.Bottom);
            // These setters run before textBar exists, so their drawing steps find no bar and
            // skip; only the stored values take effect, and the bar starts with no label and
            // GetColor's full-alpha color.
            this.Current = currentValue;
            this.LimitedMinValue = min;
            this.LimitedMaxValue = max;
            this.DefaultValue = defaultValue;
            this.IsEnabled = isBarEnabled;
            this.IsValid = isValid;
            this.id = automationId + "_Value";
            this.Color = color;

            this.textBar = this.InitTextBar();

            this.AddView(this.textBar);

            // The detector only sees events that OnTouchEvent forwards, and it calls back into the
            // gesture methods of this class.
            gestureDetector = new GestureDetector(this.Context, this);

            this.Color = color;
        }

        /// <summary>
        /// Initialize the bar
        /// </summary>
        public TextView InitTextBar()
        {
            var textBar = new TextView(this.Context)
            {
                TextSize = 20,
            };
            textBar.SetTextColor(Android.Graphics.Color.White);

            // style
            textBar.Id = 10;
            textBar.ContentDescription = "Sliding bar value";
            textBar.TextAlignment = Android.Views.TextAlignment.Center;
            textBar.Gravity = GravityFlags.Center;
            // set the color
            textBar.SetBackgroundColor(this.GetColor(null));

            return textBar;
        }

        /// <summary>
        /// Set the height and text
        /// </summary>
        /// <param name="width"></param>
        public void SetHeightAndText(int width)
        {
            // Does nothing until InitTextBar has created the bar.
            if (this.textBar != null)
            {
                this.textBar.SetWidth(width);
                var linewidth = this.textBar.LineHeight;
                //get position
                if (loc == null)
                {
                    // The range is measured only on the first call, here or in OnScroll, and is
                    // then reused; later layout moves do not update it.
                    loc = new int[2];
                    this.textBar.GetLocationOnScreen(loc);
                    max_y = loc[1];
                    min_y = max_y - this.textBar.Top - linewidth;
                }

                float maxy = max_y - min_y;
                float topy = this.textBar.Top;
                // Pixels per value unit. With a 500 px range the ratio is 5, so current 50 gives a
                // 250 px bar and alpha 250*200/500+55 = 155; alpha rises to 255 at 100 and falls
                // to 55 at 0.
                float heightToTotalRatio = maxy / _MaxValue;

                float rootheight = current * heightToTotalRatio;
                float settingHeightToAlpha = ((rootheight * 200) / maxy) + 55;
                //for less 10 value
                if (_MinValue < 11 && current < 11)
                {
                    // Values below 11 get half alpha, are raised to _MinValue if lower, and get a
                    // fixed height of ten units; the cast binds to the ratio first, so a ratio of
                    // 5.7 gives (int)5.7*10 = 50 px.
                    settingHeightToAlpha = (settingHeightToAlpha / 100) * 50;
                    if (current < _MinValue)
                    {
                        current = _MinValue;
                    }
                    rootheight = (int)heightToTotalRatio * 10; //Lower value. Less than 10

                }
            
                this.textBar.Text = Java.Lang.Math.Round(current).ToString();
                this.textBar.SetHeight((int)rootheight);

                //Value is in limit or value is default then enable color
                if (IsValuesInLimits() || current == DefaultValue)
                {
                    // Reached only for values within limits or equal to DefaultValue; any other
                    // value keeps whatever background the bar already had.
                    this.textBar.SetBackgroundColor(this.GetColor((int)settingHeightToAlpha));
                }
            }
        }
        public override bool OnTouchEvent(MotionEvent e)
        {
            // A disabled bar declines the event, so no gesture starts and valueChange is not
            // raised.
            if (this.IsEnabled == false)
            {
                return false;
            }

            Console.WriteLine("BarIndicator gesture action: {0}", e.Action.ToString());
            // Up and Cancel raise OnScrollFinished whether or not the detector consumed the event,
            // so listeners hear about each gesture end, taps included.
            if (gestureDetector.OnTouchEvent(e))
            {
                if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
                {
                    this.handleScrollFinished();
                }

                return true;
            }
            else
            {
                if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
                {
                    this.handleScrollFinished();
                }

                return false;
            }
        }

        private void handleScrollFinished()
        {
            OnScrollFinished?.Invoke();
        }
        /// <summary>
        /// Returning true reports the down event as handled, so this view keeps receiving the rest
        /// of the gesture for OnScroll and OnSingleTapUp.
        /// </summary>
        public bool OnDown(MotionEvent e)
        {
            return true;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return true;
        }

        public void OnLongPress(MotionEvent e)
        {
        }
        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            int linewidth = this.textBar.LineHeight;
            if (loc == null)
            {
                loc = new int[2];
                this.textBar.GetLocationOnScreen(loc);
                max_y = loc[1];
                min_y = max_y - this.textBar.Top - linewidth;
            }

            // RawY is an absolute screen coordinate, matching the screen-based range; moves
            // outside the open interval (min_y, max_y) are ignored.
            float dy = e2.RawY;            
            float maxy = max_y - min_y;
            float topy = this.textBar.Top;
            float heightToTotalRatio = maxy / _MaxValue;
       
            if (dy > min_y && dy < max_y)
            {
                float currentVaule = (max_y - dy);
                // Distance above max_y as a percentage of the range; with a 500 px range and the
                // finger 250 px above max_y this gives 50, a 250 px bar and alpha 155.
                float up_val_double = (currentVaule * 100) / maxy;
                float settingHeightToAlpha = ((currentVaule * 200) / maxy) + 55;
                float rootheight = up_val_double * heightToTotalRatio;
                int roundup = Java.Lang.Math.Round(up_val_double);

                //default value color.
                Android.Graphics.Color barcolor = this.GetColor((int)settingHeightToAlpha);

                //for less 10 value
                if (_MinValue < 11 && up_val_double < 11)
                {
                    // Below 11 the label shows the rounded value, or _MinValue when the value is
                    // not above it, and the height stays at ten units (ratio*10, cast after
                    // multiplying).
                    settingHeightToAlpha = (settingHeightToAlpha / 100) * 50;
                    if (up_val_double > _MinValue)
                    {
                        this.textBar.Text = Convert.ToString(roundup);
                    }
                    else
                    {
                        this.textBar.Text = Convert.ToString(_MinValue);
                    }
                    this.textBar.SetHeight((int)(heightToTotalRatio * 10)); //Lower value. Less than 10
                }
                else if (up_val_double > _MinValue)
                {
                    this.textBar.SetHeight((int)rootheight);
                    this.textBar.Text = Convert.ToString(roundup);
                    // Anything above 99 snaps the label to _MaxValue and the height to the full
                    // range.
                    if (up_val_double > _MaxValue - 1)
                    {
                        this.textBar.Text = Convert.ToString(_MaxValue);
                        this.textBar.SetHeight((int)maxy);
                    }
                }

                //Value is out of limits and not default then change color to dark red.
                if (!IsValuesInLimits() && Convert.ToInt16(textBar.Text) != DefaultValue)
                {
                    // The limit check reads the label just set; DarkRed replaces the alpha-shaded
                    // color.
                    barcolor = Android.Graphics.Color.DarkRed;
                }

                // After recoloring, the rounded percentage roundup is reported rather than the
                // label text; dragging leaves the current field unchanged.
                this.textBar.SetBackgroundColor(barcolor);

                // the value changed
                this.valueChange.Invoke(roundup);
            }
            return true;
        }

        private bool IsValuesInLimits()
        {
            // Reads the value back from the label and tests it against inclusive limits; empty
            // text, as NotValidBarValue leaves it, makes Convert.ToInt16 throw FormatException.
            short textValue = Convert.ToInt16(textBar.Text);
            if (textValue > LimitedMaxValue || textValue < LimitedMinValue)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            int diff = max_y - min_y;
            // twenty holds 30% of the range: taps in the top or bottom 30% act and taps in the
            // middle 40% do nothing. Before the range is cached both bounds are 0, so no tap
            // counts as top and any tap below the screen's top edge counts as bottom.
            double twenty = ((double)diff) * 0.3;

            float y = e.RawY;
            Android.Graphics.Color barcolor = this.GetColor(null);
            bool isTopClick = y < min_y + twenty;
            bool isBottomClick = y > max_y - twenty;

            if (isBottomClick || isTopClick)
            {
                if (isBottomClick)
                {
                    int alpha = 25;
                    this.textBar.Text = Convert.ToString(DefaultValue);
                    // Integer division: a 500 px range gives 500/100*10 = 50 px, and any range
                    // under 100 px gives 0.
                    this.textBar.SetHeight(diff / 100 * 10);
                    this.valueChange.Invoke(DefaultValue);
                    barcolor = this.GetColor(alpha);
                }
                if (isTopClick)
                {
                    // Already at the upper limit, so the method returns before relabeling or
                    // recoloring.
                    if (current == LimitedMaxValue)
                    {
                        return true;
                    }
                    float maxy = max_y - min_y;
                    float topy = this.textBar.Top;
                    float heightToTotalRatio = maxy / _MaxValue;
                    // Uses the same scale as dragging; with a 500 px range and LimitedMaxValue 80
                    // this gives height 400 and alpha 400*200/500+55 = 215.
                    int height = (int)(LimitedMaxValue * heightToTotalRatio);
                    int alpha = (int)((height * 200) / maxy) + 55;
                    this.textBar.Text = Convert.ToString(LimitedMaxValue);
                    this.textBar.SetHeight(height);
                    this.valueChange.Invoke(LimitedMaxValue);
                    barcolor = this.GetColor(alpha);
                }

                //Value is out and default value then change color.
                if (!IsValuesInLimits() && Convert.ToInt16(textBar.Text) != DefaultValue)
                {
                    barcolor = Android.Graphics.Color.DarkRed;
                }

                this.textBar.SetBackgroundColor(barcolor);
            }

            return true;
        }

        private void EnableBar()
        {
            // Null-conditional because the IsEnabled setter can run before the bar exists; sets
            // the base color at full opacity.
            this.textBar?.SetBackgroundColor(this.Color);
        }

        private void DisableBar()
        {
            // The same gray that GetColor returns for a disabled bar.
            this.textBar?.SetBackgroundColor(Android.Graphics.Color.Rgb(221, 221, 221));
        }

        private void NotValidBarValue()
        {
            if (this.textBar != null)
            {
                // A lighter gray than the disabled color, together with a cleared label.
                this.textBar.SetBackgroundColor(Android.Graphics.Color.Rgb(238, 238, 238));
                this.textBar.Text = string.Empty;
            }
        }

        private Android.Graphics.Color GetColor(int? alpha = null)
        {
            // Enabled bars use the base RGB with the given alpha, or 255 when none is given;
            // disabled bars are opaque light gray and ignore alpha.
            if (this.IsEnabled == true)
            {
                return new Android.Graphics.Color(this.Color.R, this.Color.G, this.Color.B, (byte)(alpha ?? 255));
            }

            return Android.Graphics.Color.Argb(255, 221, 221, 221);
        }

    }
}
