using System;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling
{
	public interface IPcsParameterHandler : ICharacteristicHandler<PcsParameter>
	{
		/// <summary>
		/// Gets the data into the parameter.
		/// </summary>
		/// <param name="parameter">The parameter to put the data into.</param>
		/// <param name="forceUpdate">if set to <c>true</c> [force update].</param>
		/// <returns></returns>
		Task GetAsync(PcsParameter parameter, bool forceUpdate = false);

		/// <summary>
		/// Gets the data into parameter of class t. this way the value can be easily get out of the class T.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="parameter">The parameter.</param>
		/// <param name="forceUpdate">if set to <c>true</c> [force update].</param>
		/// <returns></returns>
		Task<T> GetAsync<T>(PcsParameter<T> parameter, bool forceUpdate = false);
		/// <summary>
		/// Sets the data of the parameter into the controller.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="parameter">The parameter.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		Task<bool> SetAsync<T>(PcsParameter<T> parameter, T value);

        event EventHandler<PackageTransmissionEventArgs> LongCharacteristicPackageSent;
        event EventHandler<PackageTransmissionEventArgs> LongCharacteristicPackageReceived;
    }

}
