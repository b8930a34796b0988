/*
 * Hooks page presentation in the master-detail presenter. Every page that is shown goes to the tab
 * gesture service, and showing SearchingControllerView also calls PromptBleStart on MainActivity.
 */
using MvvmCross.Forms.Presenters;
using Syrovio.Bt.Core.Droid.Services;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewPresenter;
using Syrovio.Bt.Core.Views.DiscoveryControllers;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Droid.ViewPresenter
{
    public class SyrovioMvxFormsViewPresenter : MasterDetailViewPresenter
    {
        public SyrovioMvxFormsViewPresenter(IMvxFormsViewPresenter viewPresenter)
            : base(viewPresenter)
        {
        }

        protected override void OnPagePresented(Page page)
        {
            ServiceUtils.GetService<TabGestureService>().UpdateCurrentTabView(page);

            if (page is SearchingControllerView)
            {
                ServiceUtils.GetService<MainActivity>().PromptBleStart();
            }
        }
    }
}
