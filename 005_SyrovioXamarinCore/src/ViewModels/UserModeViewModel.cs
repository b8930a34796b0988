/*
 * Sets the user-mode screen title from resources and holds no other state or logic.
 */
using MvvmCross.Core.ViewModels;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;

namespace Syrovio.Xamarin.Core.ViewModels
{
  public class UserModeViewModel : BaseViewModel
  {
    public UserModeViewModel()
    {
      this.Title = AppResources.UserMode;
    }
  }
}
