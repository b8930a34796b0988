/*
 * Byte property ids 0 to 10 for controller identity and access data, including versions, names,
 * both passwords, and the network and factory states.
 */
namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum ControllerInfoPropertyIds : byte
	{
		SerialNumber,                       // 0
		GTIN,                               // 1
		HwVersion,                          // 2
		FwVersion,                          // 3
		Name,                               // 4
		UserPassword,                       // 5
		AdminPassword,                      // 6
		Description,                        //7
		UserPasswordLockedState,                            //8
		FactoryNewState, //9
		IsInNetwork //10
	}
}
