/*
 * PirSend, PirListen, PbSend and PbListen are separate bits that can combine; None is 0.
 */
using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
	[Flags]
	public enum SynchFlags : byte
	{
		None = 0x00,
		PirSend = 0x01,
		PirListen = 0x02,
		PbSend = 0x04,
		PbListen = 0x08,
	}
}
