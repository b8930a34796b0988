/*
 * Holds an 8-bit live-data value (topic LiveData, id 1, initial 0xFF) in which each bit flags one
 * ErrorIndex. HasError and SetError act on a bit only when Data is non-null. With null Data the
 * getter returns false and the setter does nothing.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors
{
	public class ControllerErrors : PcsParameter<byte>
	{
		public ControllerErrors(IPcsParameterHandler parameterHandler)
			: base(new ParameterMetaData(TopicIds.LiveData, 1, PropertyType.Short, "ControllerErrors", StopConditions.None, 8), parameterHandler, 0xFF)
		{ }

		public bool DaliUartNoDevice
		{
			get => HasError(ErrorIndex.ErrorNoDaliDeviceDetected);
			set => SetError(ErrorIndex.ErrorNoDaliDeviceDetected, value);
		}

		private bool HasError(ErrorIndex error)
		{
			return Data != null && Utils.BitUtils.IsBitSet(Value, (byte)error);
		}

		public void SetError(ErrorIndex error, bool state)
		{
			if (Data != null)
			{
				// True sets the bit and false clears it. The bit position is the numeric value of
				// the ErrorIndex.
				Value = state ? Utils.BitUtils.SetBit(Value, (byte)error) : Utils.BitUtils.ResetBit(Value, (byte)error);
			}
		}
	}
}
