/*
 * Code-behind for a view shown inside a TabbedPage that clears each list selection right after it
 * is made and, on a button click, switches that page to its first tab.
 */
using System;
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.HomeTabs
{
    public partial class ScenesTabView : BaseView
    {
        public ScenesTabView()
        {
            InitializeComponent();
        }

        private void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this event again with a null item, and
            // this check ends that second call.
            if (e?.SelectedItem == null)
            {
                return;
            }

            ((ListView) sender).SelectedItem = null; // de-select the row  
        }

        private void CreateSceneButton_OnClicked(object sender, EventArgs e)
        {
            TabbedPage parent = Parent as TabbedPage;
            // Does nothing when the direct parent is not a TabbedPage.
            if (parent != null)
            {
                parent.CurrentPage = parent.Children[0];
            }
        }
    }
}
