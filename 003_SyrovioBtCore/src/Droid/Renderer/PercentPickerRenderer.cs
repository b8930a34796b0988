/*
 * Works like the TwPicker renderer but for PercentPicker. The Entry becomes a non-focusable field
 * that shows Percent as text, and a tap opens a percent dialog bounded by MinValue and MaxValue.
 * When IsMinValueShownAsDisabled is set and the value equals MinValue, the field shows a localised
 * disabled label instead of a number. A confirmed dialog value is written to the text and to the
 * element's Percent.
 */
using Android.Content;
using Syrovio.Bt.Core.Droid.Controls;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Views.Common.Controls;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;

namespace Syrovio.Bt.Core.Droid.Renderer
{
    public class PercentPickerRenderer : EntryRenderer
    {
        public PercentPickerRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }

            Control.SetEms(4);
            Control.SetCursorVisible(false);
            Control.SetTextColor(ColorExtensions.ToAndroid(Styles.ControlTextColor));

            Control.Focusable = false;
            Control.Click -= ControlOnClick;
            Control.Click += ControlOnClick;

            if (e.NewElement != null)
            {
                var pickerCtrl = (PercentPicker)Element;
                Control.Text = GetString(pickerCtrl.Percent, pickerCtrl.MinValue, pickerCtrl.IsMinValueShownAsDisabled);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // MinValue and the disabled flag are read from the element, so each Percent, MinValue or
            // flag change is formatted with their current values.
            var pickerCtrl = (PercentPicker)Element;
            if (e.PropertyName == PercentPicker.PercentProperty.PropertyName
                || e.PropertyName == PercentPicker.MinValueProperty.PropertyName
                || e.PropertyName == PercentPicker.IsMinValueShownAsDisabledProperty.PropertyName)
            {
                var percent = ((PercentPicker)sender).Percent;
                Control.Text = GetString(percent, pickerCtrl.MinValue, pickerCtrl.IsMinValueShownAsDisabled);
            }
        }

        private async void ControlOnClick(object sender, EventArgs eventArgs)
        {
            var pickerCtrl = ((PercentPicker)Element);
            var result = await PercentPickerDialogFragment.ShowAsync(Context.GetFragmentManager(), pickerCtrl.Percent, pickerCtrl.MinValue, pickerCtrl.MaxValue, pickerCtrl.IsMinValueShownAsDisabled);

            if (result.Item1)
            {
                // Unlike the TwPicker, this dialog's result is the percent itself, not a count of
                // steps.
                Control.Text = GetString(result.Item2, pickerCtrl.MinValue, pickerCtrl.IsMinValueShownAsDisabled);
                ((PercentPicker)Element).Percent = result.Item2;
            }
        }

        private static string GetString(int percent)
        {
            // Right-aligns the value in three characters: 5 gives "  5 %" and 100 gives "100 %".
            return string.Format("{0,3} %", percent);
        }

        private static string GetString(int percent, int percentMinValue, bool isPercentMinValueShownAsDisabled)
        {
            // E.g. with MinValue 0 and the flag set, 0 shows the disabled label and 1 shows "  1
            // %". Without the flag, 0 shows "  0 %".
            if (isPercentMinValueShownAsDisabled && percent == percentMinValue)
            {
                return AppResources.PercentPickerDisabled;
            }

            return GetString(percent);
        }
    }
}
