/*
 * Turns each handled ErrorIndex into its localized short display name from the app resources.
 * Values without a case throw ArgumentException, so this switch must be kept in step with
 * ErrorToErrorDescriptionConverter.
 */
using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors
{
	public static class ErrorToStringConverter
	{
		public static string GetErrorNameAsStrings(ErrorIndex error)
		{
			switch (error)
			{
				case ErrorIndex.DaliShortCut:
					return Resources.AppResources.DaliShortCut;
				case ErrorIndex.DisturbedDaliLine:
					return Resources.AppResources.DisturbedDaliLine;
				case ErrorIndex.ErrorNoDaliDeviceDetected:
					return Resources.AppResources.ErrorNoDaliDeviceDetected;
				case ErrorIndex.DaliUartLampFailure:
					return Resources.AppResources.DaliUartLampFailure;
				default:
					throw new ArgumentException("Missing case for ErrorIndex enum.");
			}
		}
	}
}
