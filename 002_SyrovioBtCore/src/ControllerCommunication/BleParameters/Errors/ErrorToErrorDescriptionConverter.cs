/*
 * Maps each of the four handled ErrorIndex values to its localized description in AppResources.
 * Any other value throws ArgumentException.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors
{
	using global::Syrovio.Bt.Core.Resources;
	using System;

	public static class ErrorToErrorDescriptionConverter
	{
		public static string GetErrorDescription(ErrorIndex error)
		{
			switch (error)
			{
				case ErrorIndex.DaliShortCut:
					return AppResources.DaliShortCutDescription;
				case ErrorIndex.DisturbedDaliLine:
					return AppResources.DisturbedDaliLineDescription;
				case ErrorIndex.ErrorNoDaliDeviceDetected:
					return AppResources.ErrorNoDaliDeviceDetectedDescription;
				case ErrorIndex.DaliUartLampFailure:
					return AppResources.DaliUartLampFailureDescription;
				// A new ErrorIndex member must get a case here and in ErrorToStringConverter, or
				// lookups for it throw.
				default:
					throw new ArgumentException("Missing case for ErrorIndex enum.");
			}
		}
	}
}
