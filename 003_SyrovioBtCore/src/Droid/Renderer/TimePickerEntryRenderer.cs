/*
 * Entry renderer that makes a TimePickerEntry read-only and opens TimePickerDialogFragment on tap
 * with the entry's value, minimum seconds and infinity option. A confirmed choice is written to
 * both the native text and the element's Value, and Value changes from elsewhere refresh the text.
 * TimeSpan.MaxValue shows as an infinity sign, and other spans show as hh:mm:ss.
 */
using System;
using Android.Content;
using global::Syrovio.Bt.Core.Droid.Controls;
using global::Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms.Platform.Android;

namespace Syrovio.Bt.Core.Droid.Renderer
{
    public class TimePickerEntryRenderer : EntryRenderer
    {
        public TimePickerEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                return;
            }
            
            Control.SetMinEms(4);
            Control.SetCursorVisible(false);
            Control.SetTextColor(Syrovio.Bt.Core.Styles.ControlTextColor.ToAndroid());
            Control.Focusable = false;
            // Removing before adding keeps repeated element changes from attaching the handler
            // twice.
            Control.Click -= ControlOnClick;
            Control.Click += ControlOnClick;

            if (e.NewElement != null)
            {
                Control.Text = GetString(((TimePickerEntry)Element).Value);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == TimePickerEntry.ValueProperty.PropertyName)
            {
                SetValue();
            }
        }

        private void SetValue()
        {
            Control.Text = GetString(((TimePickerEntry)Element).Value);
        }

        private async void ControlOnClick(object sender, EventArgs eventArgs)
        {
            var timePickerEntry = (TimePickerEntry)Element;

            var result = await TimePickerDialogFragment.ShowAsync(Context.GetFragmentManager(), timePickerEntry.Value, timePickerEntry.MinValueInSeconds, timePickerEntry.WithInfinity);

            // A false first item means the dialog was closed without confirming, and nothing
            // changes.
            if (result.Item1)
            {
               Control.Text = GetString(result.Item2);
                ((TimePickerEntry)Element).Value = result.Item2;
            }
        }

        private static string GetString(TimeSpan span)
        {
            if(span == TimeSpan.MaxValue)
            {
                return "\u221e"; //unicode for the infinity symbol
            }
            // The hh specifier holds only the hours part, so a span of 1 day 2 hours shows as
            // 02:00:00.
            return span.ToString("hh\\:mm\\:ss");
        }
    }
}
