/*
 * Handles ECG list taps: each tapped item is compared by name with the last tapped one, then
 * passed to the view model with a toggle flag, and the list highlight is cleared.
 */
using Syrovio.Bt.Core.ViewModels.EcgList;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.EcgList
{
	public partial class EcgListView : Common.BaseView
    {
        /// <summary>
        /// Static, so it is shared by every EcgListView instance.
        /// </summary>
        private static EcgListItemViewModel _latestItem;

        public EcgListView()
        {
			InitializeComponent();
        }

		private async void ListViewEcgs_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			var viewModel = this.DataContext as EcgListViewModel;
			var ecg = e.Item as EcgListItemViewModel;
			var toggleSelection = true;
			if (ecg != null)
			{
				var oldItemName = _latestItem?.EcgName ?? string.Empty;
				// When the name matches the last tap, the flag becomes the inverse of IsSelected,
				// so true gives false; otherwise it stays true.
				if (oldItemName == ecg.EcgName)
				{
					toggleSelection = !ecg.IsSelected;
				}
			}

			_latestItem = ecg;
			if (viewModel != null)
				await viewModel.OnDeviceListItemClicked(ecg, toggleSelection);

			// Case: Click on the same item leads to deselection. The click event will not fire again after the item was de-selected.
			if (ecg != null && _latestItem != null && _latestItem.EcgName == ecg.EcgName)
			{
				var list = sender as ListView;
				if (list != null && list.SelectedItem != null)
				{
					list.SelectedItem = null;
				}
			}
		}
    }
}
