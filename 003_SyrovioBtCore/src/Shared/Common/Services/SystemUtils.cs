/*
 * Platform helpers for measuring text, ending the process, and keeping the screen on. Text is
 * measured with an unattached Android TextView. Screen-on is toggled through the window of the
 * current Forms context when that context is an Activity.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Helpers;
using Xamarin.Forms;
using Application = Android.App.Application;
using Exception = System.Exception;

namespace Syrovio.Bt.Core.Shared.Common.Services
{
    public class SystemUtils : ISystemUtils
    {
        public Size MeasureTextSize(string text, double width, double fontSize, string fontName = null)
        {
            var textView = new TextView(Application.Context)
            {
                Typeface = GetTypeface(fontName)
            };
            textView.SetText(text, TextView.BufferType.Normal);
            textView.SetTextSize(Android.Util.ComplexUnitType.Px, (float) fontSize);
            // The width is capped at the given value while the height is left unconstrained, so
            // long text wraps and the measured height grows. The text size is set in pixels, so
            // the returned size is in pixels too.
            var widthSpec = View.MeasureSpec.MakeMeasureSpec((int) width, MeasureSpecMode.AtMost);
            var heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            textView.Measure(widthSpec, heightSpec);

            return new Size(textView.MeasuredWidth, textView.MeasuredHeight);
        }

        public void CloseApp()
        {
            Process.KillProcess(Process.MyPid());
        }

        public void PreventControllerSleep(bool shouldPrevent)
        {
            try
            {
                // If the Forms context is not an Activity, window is null and neither flag call
                // does anything.
                var window = (Forms.Context as Android.App.Activity)?.Window;

                if (shouldPrevent)
                {
                    window?.AddFlags(WindowManagerFlags.KeepScreenOn);
                }
                else
                {
                    window?.ClearFlags(WindowManagerFlags.KeepScreenOn);
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed, so callers never see an exception from this
                // method.
                Logger.Current.Exception("PreventControllersleep", e);
            }
        }

        private static Typeface GetTypeface(string fontName)
        {
            return fontName != null ? Typeface.Create(fontName, TypefaceStyle.Normal) : Typeface.Default;
        }
    }
}
