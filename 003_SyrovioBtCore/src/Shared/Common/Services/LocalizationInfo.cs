/*
 * Turns the Java default locale such as "en_US" into a .NET culture "en-US", falling back to "en"
 * when that name is rejected.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Shared.Common.Services
{
	public class LocalizationInfo : ILocalizationInfo
	{
		public CultureInfo GetCurrentCultureInfo()
		{
            var androidLocale = Java.Util.Locale.Default.ToString().Replace("_", "-");
			try
			{
                return new CultureInfo(androidLocale);
			}
			catch (Exception)
			{
				return new CultureInfo("en");
			}
		}
	}
}
