using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling
{
	public interface ICharacteristicHandler<T>
	{
		/// <summary>
		/// Gets this value from hardware.
		/// </summary>
		Task<T> GetAsync();

		/// <summary>
		/// Sets this value into the hardware.
		/// </summary>
		Task<bool> SetAsync(T value, CancellationToken cancellationToken = default(CancellationToken));
	}
}
