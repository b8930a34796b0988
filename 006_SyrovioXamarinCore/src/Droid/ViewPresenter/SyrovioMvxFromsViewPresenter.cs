/*
 * After each page is shown, updates the tab gesture service and asks MainActivity to prompt for
 * Bluetooth on the two controller-search pages.
 */
using Xamarin.Forms;

using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Views;
using Syrovio.Xamarin.Core.ViewPresenter;
using Syrovio.Xamarin.Core.Droid.Services;

using MvvmCross.Platform;
using MvvmCross.Droid.Views;

namespace Syrovio.Xamarin.Core.Droid.ViewPresenter
{
public class SyrovioMvxFromsViewPresenter: MasterDetailViewPresenter, IMvxAndroidViewPresenter
{
	protected override void OnPagePresented(Page page)
	{
		Mvx.Resolve<TabGestureService>().UpdateCurrentTabView(page);
		// This check runs on every presentation of these pages, not only the first.
		if (page is AvailableControllerListView || page is SearchingControllerView)
		{
				Mvx.Resolve<MainActivity>().PromptBleStart();
		}
	}
}
}
