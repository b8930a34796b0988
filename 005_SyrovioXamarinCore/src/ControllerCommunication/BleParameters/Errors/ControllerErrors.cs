/*
 * Presents a one-byte live-data value as an error bitmask, where each ErrorIndex value is used as
 * a bit position. The base is constructed with 0xFF, so every error bit reads as set until another
 * value is stored.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.LiveData;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors
{
	public class ControllerErrors : PcsParameter<byte>
	{
		#region Constructors

		public ControllerErrors(IPcsParameterHandler parameterHandler)
			: base(new ParameterMetaData(TopicIds.LiveData, 0x01, PropertyType.Short, nameof(ControllerErrors), StopCondition.None, 8), parameterHandler, 0xFF)
		{
		}

		#endregion

		#region Properties

		public bool DaliUartNoDevice
		{
			get { return HasError(ErrorIndex.ErrorNoDaliDeviceDetected); }
			set { SetError(ErrorIndex.ErrorNoDaliDeviceDetected, value); }
		}
		#endregion

		#region API

		/// <summary>
		/// Returns false rather than testing Value when Data is null; otherwise it checks the bit
		/// whose position is the enum's numeric value.
		/// </summary>
		private bool HasError(ErrorIndex error)
		{
			return Data != null && BitUtils.IsBitSet(Value, (byte)error);
		}

		/// <summary>
		/// Does nothing while Data is null. Otherwise it rewrites Value with only the chosen bit
		/// changed, so the other error bits keep their state.
		/// </summary>
		public void SetError(ErrorIndex error, bool state)
		{
			if (Data != null)
			{
				Value = state ? BitUtils.SetBit(Value, (byte)error) : BitUtils.ResetBit(Value, (byte)error);
			}
		}

		#endregion
	}
}
