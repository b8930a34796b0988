// Stand-in for TabGestureService, which 003's DroidSetup registers and its view presenter hands every shown page to
// (the class is in no part): on the phone the tabs' swipe gestures follow the page shown. The text screen has no
// swipe gestures; the service takes the page shown and does nothing with it.
using Xamarin.Forms;

namespace FormsHost.Bt
{
    public class TabGestureService
    {
        public void UpdateCurrentTabView(Page page)
        {
        }
    }
}
