using Syrovio.Xamarin.Core.Models.App;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Contracts
{
	public interface IImprovedFirmwareUpdateService
	{
		bool IsUpdating { get; }

		/// <summary>
		/// Determines whether a firmware update is allowed.
		/// </summary>
		/// <returns>
		/// <c>true</c> if an update is allowed; otherwise, <c>false</c>.
		/// </returns>
		bool IsUpdateAllowed();

		/// <summary>
		/// Gets the new version. If there is no update pending, it will return null.
		/// </summary>
		/// <value>
		/// The new version.
		/// </value>
		System.Version NewVersion { get; }

		/// <summary>
		/// Gets the firmware description list.
		/// </summary>
		/// <value>
		/// The firmware description list the controller can be updated with.
		/// </value>
		List<FirmwareDescription> FirmwareDescriptionList { get; }
		
		Task BeginOrResumeFirmwareTransferAsync(System.Threading.CancellationToken cancellationToken);

		/// <summary>
		/// Checks for new plugin, restarted the firmware update and restart the update if necessary.
		/// </summary>
		/// <param name="forceUpdate">if set to <c>true</c> [force update].</param>
		/// <returns>
		///  0% - No firmware update or no new firmware version available
		///  0..100% - Firmware is updating
		/// 100% - Firmware update finished
		/// </returns>
		Task<float> CheckFirmwareUpdateStatusAsync(bool forceUpdate = false);
		
	}

}
