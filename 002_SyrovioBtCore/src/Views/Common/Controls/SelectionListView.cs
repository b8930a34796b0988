/*
 * Wraps a ListView so that tapping a row runs the tapped item's own actions instead of leaving a
 * row highlighted. The tap handler only acts on ListItemViewModel items. It can invoke the item's
 * click action and, when ShouldSelectOnTap is set, flip the item's selection. It then always
 * clears the ListView's SelectedItem.
 */
using Xamarin.Forms;
using Syrovio.Bt.Core.ViewModels.Common;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class SelectionListView : ListView
    {
        public SelectionListView() : this(ListViewCachingStrategy.RetainElement)
        {
        }

        public SelectionListView(ListViewCachingStrategy strategy) : base(strategy)
        {
            ItemTapped += OnItemTapped;

            if (Device.RuntimePlatform == Device.Android)
            {
                BackgroundColor = Color.White;
            }
        }

        /// <summary>
        /// Selection lives in the item's IsSelected, not in the ListView, so a second tap on a
        /// selected item deselects it. SelectItemAction runs only on the change to selected.
        /// </summary>
        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is ListItemViewModel item)
            {
                if (item.ClickItemCommand != null)
                {
                    item.ClickItemAction?.Invoke(item);
                }

                if (ShouldSelectOnTap)
                {
                    item.SetSelected(!item.IsSelected);
                    if (item.IsSelected)
                    {
                        item.SelectItemAction(item);
                    }
                }
            }

            // Runs for every tap, including items of other types, so the list never keeps a
            // highlighted row.
            SelectedItem = null;
        }

        public bool ShouldSelectOnTap { get; set; }
    }
}
