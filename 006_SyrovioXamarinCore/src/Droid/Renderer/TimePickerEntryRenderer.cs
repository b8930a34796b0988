/*
 * Renders a TimePickerEntry as a read-only text field. Tapping it opens TimePickerDialogFragment,
 * and the chosen time is written back to the element's Value. The text shows the time as hh:mm:ss,
 * or "∞" for TimeSpan.MaxValue. It is refreshed when the element's Value property changes and
 * after a pick is accepted.
 */
using Android.Widget;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Droid.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EntryRenderer = Xamarin.Forms.Platform.Android.EntryRenderer;

// ReSharper disable InconsistentNaming
namespace Syrovio.Xamarin.Core.Droid.Renderer
{
    public class TimePickerEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }
            Control.SetMinEms(4);
            Control.SetCursorVisible(false);
            // Without focus no keyboard appears, so input arrives only through the Click handler.
            Control.Focusable = false;
            // The handler is removed before it is added, so calling OnElementChanged again does
            // not attach it twice.
            Control.Click -= ControlOnClick;
            Control.Click += ControlOnClick;
            Control.SetTextColor(Android.Graphics.Color.Black);
           
            if (e.NewElement != null)
            {
                Control.Text = GetString((Element as TimePickerEntry).Value);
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
            Control.Text = GetString((Element as TimePickerEntry).Value);
        }

        private async void ControlOnClick(object sender, System.EventArgs eventArgs)
        {
            var element = (TimePickerEntry) Element;
            // The renderer's Context must be a FormsAppCompatActivity, because its support
            // fragment manager hosts the dialog.
            var result = await TimePickerDialogFragment.ShowAsync(((FormsAppCompatActivity)Context).SupportFragmentManager, element.Value, element.MinValueInSeconds, element.WithInfinity);
            // A cancelled dialog returns false and leaves both the text and the Value as they
            // were.
            if (result.Item1)
            {
                Control.Text = GetString(result.Item2);
                ((TimePickerEntry)Element).Value = result.Item2;
            }
        }

        private static string GetString(System.TimeSpan span)
        {
            // Only the hours, minutes and seconds components are shown. For example, 1 hour 5
            // minutes 9 seconds gives "01:05:09", and any days are dropped.
            return span == System.TimeSpan.MaxValue
                ? "∞"
                : span.ToString(@"hh\:mm\:ss");
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The handler is only detached when a native control exists.
            if (Control!=null)
            {
                Control.Click -= ControlOnClick;
            }
        }
    }
}
