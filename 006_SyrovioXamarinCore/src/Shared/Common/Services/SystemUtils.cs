/*
 * Measures text with a throwaway TextView, ends the app's process, and toggles keep-screen-on for
 * the current Forms activity window, logging rather than throwing any error from the last.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;
using Size = Xamarin.Forms.Size;
using System;

namespace Syrovio.Xamarin.Core.Shared.Common.Services
{
    public class SystemUtils : ISystemUtils
    {
        public Size MeasureTextSize(string text, double width, double fontSize, string fontName = null)
        {
            var textView = new TextView(Application.Context) { Typeface = GetTypeface(fontName) };

            textView.SetText(text, TextView.BufferType.Normal);
            // The size is set in pixels, so the returned Size is in pixels too.
            textView.SetTextSize(ComplexUnitType.Px, (float)fontSize);

            // AtMost lets the text wrap at the given width or measure narrower if it fits, and an
            // Unspecified height lets the view grow to hold every wrapped line.
            var widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec((int)width, MeasureSpecMode.AtMost);
            var heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);

            textView.Measure(widthMeasureSpec, heightMeasureSpec);

            return new Size(textView.MeasuredWidth, textView.MeasuredHeight);
        }

        public void CloseApp()
        {
            // Ends this process at once, from whichever thread calls it.
            Process.KillProcess(Process.MyPid()); //Kills all the threads associated with the app
        }

        public void PreventControllerSleep(bool shouldPrevent)
        {
            try
            {
                // If the Forms context is not an Activity, the window is null and neither flag
                // call does anything.
                var window = (global::Xamarin.Forms.Forms.Context as Activity)?.Window;
                if (shouldPrevent)
                {
                    window?.AddFlags(WindowManagerFlags.KeepScreenOn);
                }
                else
                    window?.ClearFlags(WindowManagerFlags.KeepScreenOn);
            }
            catch (Exception exception)
            {
                Logger.Current.Exception("PreventControllersleep", exception);
            }
        }

        private static Typeface GetTypeface(string fontName)
        {
            // A null name falls back to the platform's default typeface.
            if (fontName != null) return Typeface.Create(fontName, TypefaceStyle.Normal);
            return Typeface.Default;
        }

        public bool IsLocationServiceDisabled()
        {
            throw new NotImplementedException();
        }

        public bool IsGpsAuthorizationGranted()
        {
            throw new NotImplementedException();
        }

        public bool IsBluetoothAuthorizationGranted()
        {
            throw new NotImplementedException();
        }
    }
}
