/*
 * Reads the device language as a .NET culture and applies a chosen culture both to the .NET thread
 * and to Android's default locale and resource configuration.
 */
using System;
using System.Globalization;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Java.Util;
using Syrovio.T4TField.Maui.Contracts;

namespace Syrovio.T4TField.Maui.Services
{
    public class LocalizationInfo : ILocalizationInfo
    {
        #region ILocalizationInfo implementation

        public CultureInfo GetCurrentCultureInfo()
        {
            // The BCP 47 language tag (for example en-US or zh-Hans-CN) is the form
            // CultureInfo accepts.
            string androidLocale = Android.App.Application.Context.Resources.Configuration.Locale.ToLanguageTag();

            try
            {
                return new CultureInfo(androidLocale);
            }
            catch (Exception)
            {
                // Falls back to English when .NET does not recognise the converted name.
                return new CultureInfo("en");
            }
        }

        public void SetCultureInfo(CultureInfo cultureInfo)
        {
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;

            // Only the language is passed on, so a culture of de-AT sets the Android locale to de.
            var androidLocale = new Java.Util.Locale(cultureInfo.TwoLetterISOLanguageName);
            Java.Util.Locale.Default = androidLocale;
            
            Android.App.Application.Context.Resources.Configuration.SetLocale(androidLocale);
            Configuration config = Android.App.Application.Context.Resources.Configuration;
            config.SetLocale(androidLocale);
            config.SetLayoutDirection(androidLocale);
            Android.App.Application.Context.CreateConfigurationContext(config);
            Android.App.Application.Context.Resources.UpdateConfiguration(config, Android.App.Application.Context.Resources.DisplayMetrics);

        }

        #endregion
    }
}
