/*
 * Code-behind that clears a list view's selection as soon as an item is selected, so no row stays
 * highlighted.
 */
using Syrovio.Xamarin.Core.Models.DataModels;
using Syrovio.Xamarin.Core.ViewModels.HomeTabs;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views.HomeTabs {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ScenesTabView : Common.BaseView {

        public ScenesTabView () {
            InitializeComponent ();
        }

		private void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Setting SelectedItem to null below raises this event again with a null item, and
			// this return ends that second call.
			if (e?.SelectedItem == null)
			{
                // don't deselect again when deselect performed in code
				return;
			}

		    ((ListView)sender).SelectedItem = null; //deselect view item
		}
	}
}
