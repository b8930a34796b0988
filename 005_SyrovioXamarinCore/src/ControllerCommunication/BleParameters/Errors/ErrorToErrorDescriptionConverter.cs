/*
 * Turns each handled ErrorIndex into its localized long description taken from the app resources.
 * Any enum value without a case throws ArgumentException, so a new error needs a case here as well
 * as in ErrorToStringConverter.
 */
using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors
{
	public static class ErrorToErrorDescriptionConverter
	{
		public static string GetErrorDescription(ErrorIndex error)
		{
			switch (error)
			{
				case ErrorIndex.DaliShortCut:
					return Resources.AppResources.DaliShortCutDescription;
				case ErrorIndex.DisturbedDaliLine:
					return Resources.AppResources.DisturbedDaliLineDescription;
				case ErrorIndex.ErrorNoDaliDeviceDetected:
					return Resources.AppResources.ErrorNoDaliDeviceDetectedDescription;
				case ErrorIndex.DaliUartLampFailure:
					return Resources.AppResources.DaliUartLampFailureDescription;
				default:
					throw new ArgumentException("Missing case for ErrorIndex enum.");
			}
		}
	}
}
