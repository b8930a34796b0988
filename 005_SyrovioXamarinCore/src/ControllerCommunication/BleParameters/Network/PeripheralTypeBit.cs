/*
 * Combinable peripheral type bits for wired, input and sleepy; None means no bit is set.
 */
using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	[Flags]
	public enum PeripheralTypeBit : byte
	{
		None = 0,
		Wired = 0x01,
		Input = 0x02,
		Sleepy = 0x04,
	}
}
