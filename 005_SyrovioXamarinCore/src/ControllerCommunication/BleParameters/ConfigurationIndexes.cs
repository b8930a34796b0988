namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters
{
	public enum ConfigurationIndexes : byte
	{
		ParameterMode, // 0 = poti,1 = app, defines whether parameters are set by app or puti
		ParameterLockMode, // 0=> unlock, 1 => app, 2= DALI
	}
}
