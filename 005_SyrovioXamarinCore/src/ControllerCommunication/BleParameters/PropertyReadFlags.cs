/*
 * Bit values for read rights, validity and implementation, which occupy bits 0 to 2.
 */
using System;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	[Flags]
	public enum PropertyReadFlags
	{
		ReadRights = 1,   //bit0
		Validity = 2,   //bit1
		Implementation = 4,   //bit2
		LastPacketIndicator = 5
	}
}
