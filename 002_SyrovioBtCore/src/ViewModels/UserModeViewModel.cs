/*
 * Screen view model that only sets its title to the user mode text.
 */
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;

namespace Syrovio.Bt.Core.ViewModels
{
	public class UserModeViewModel : BaseViewModel
	{
		
		public UserModeViewModel()
		{
			Title = AppResources.UserMode;
		}
	}
}
