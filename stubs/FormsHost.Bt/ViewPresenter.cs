// Stand-in for 003 Droid/ViewPresenter/SyrovioMvxFormsViewPresenter: the master-detail presenter that hands every
// shown page to the TabGestureService. (On the phone the searching screen also asks to turn Bluetooth and location
// on; here both are on.)
using MvvmCross.Forms.Presenters;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewPresenter;
using Xamarin.Forms;

namespace FormsHost.Bt
{
    public class ViewPresenter : MasterDetailViewPresenter
    {
        public ViewPresenter(IMvxFormsViewPresenter viewPresenter)
            : base(viewPresenter)
        {
        }

        protected override void OnPagePresented(Page page)
        {
            ServiceUtils.GetService<TabGestureService>().UpdateCurrentTabView(page);
        }
    }
}
