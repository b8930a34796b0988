/*
 * Maps each of the four handled ErrorIndex values to its localized display name in AppResources.
 * Any other value throws ArgumentException.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors
{
	using global::Syrovio.Bt.Core.Resources;
	using System;

	public static class ErrorToStringConverter
	{
		public static string GetErrorNameAsStrings(ErrorIndex error)
		{
			switch (error)
			{
				case ErrorIndex.DaliShortCut:
					return AppResources.DaliShortCut;
				case ErrorIndex.DisturbedDaliLine:
					return AppResources.DisturbedDaliLine;
				case ErrorIndex.ErrorNoDaliDeviceDetected:
					return AppResources.ErrorNoDaliDeviceDetected;
				case ErrorIndex.DaliUartLampFailure:
					return AppResources.DaliUartLampFailure;
				default:
					throw new ArgumentException("Missing case for ErrorIndex enum.");
			}
		}
	}
}
