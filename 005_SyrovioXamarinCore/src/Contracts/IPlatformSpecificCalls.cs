/*
 * Lets shared code queue an action to run on the platform's main thread.
 */
using System;

namespace Syrovio.Xamarin.Core.Contracts
{
	public interface IPlatformSpecificCalls
	{
		void BeginInvokeOnMainThread(Action action);
	}
}
