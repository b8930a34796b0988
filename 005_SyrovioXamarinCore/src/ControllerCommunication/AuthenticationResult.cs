/*
 * Outcome of an authentication attempt: success, failure, or interruption before completion.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication
{
	public enum AuthenticationResult
	{
		Ok,
		Error,
		Interrupted
	}
}
