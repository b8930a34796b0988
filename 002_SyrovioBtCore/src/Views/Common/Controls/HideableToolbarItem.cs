/*
 * Shows and hides a toolbar item by inserting it into, or removing it from, its parent
 * ContentPage's ToolbarItems. Before removal the item records its position so that showing it
 * again restores it near the same place. The visibility default is false, so an item is taken off
 * its page shortly after construction unless IsVisible was set true.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class HideableToolbarItem : ToolbarItem
    {
        public static BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(HideableToolbarItem), default(bool), BindingMode.OneWay,
                                    propertyChanged: OnIsVisibleChanged);

        public HideableToolbarItem()
        {
            InitVisibility();
        }

        /// <summary>
        /// Holds the index the item had when it was last removed. It starts at 0, so an item shown
        /// before it was ever hidden is inserted first.
        /// </summary>
        private int Index { get; set; }

        public bool IsVisible
        {
            get => (bool) GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        private async void InitVisibility()
        {
            // The short delay lets the constructor finish and the item be attached to a page
            // before the visibility is applied.
            await Task.Delay(10);
            OnIsVisibleChanged(this, false, IsVisible);
        }

        private static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var toolbarItem = bindable as HideableToolbarItem;
            // Nothing happens unless the parent is a ContentPage.
            if (!(toolbarItem.Parent is ContentPage page)) return;
            var items = page.ToolbarItems;
            var isVisible = (bool) newvalue;
            var index = items.IndexOf(toolbarItem);
            if (isVisible && index < 0)
            {
                // Example: an item hidden at index 2 is reinserted at 2. If only one item remains,
                // it is reinserted at Min(2, 1) = 1, which keeps the insert within range.
                items.Insert(System.Math.Min(toolbarItem.Index, items.Count), toolbarItem);
            }
            else if (!isVisible && index >= 0)
            {
                // The index is captured before removal because after removal it would be -1.
                toolbarItem.Index = index;
                items.Remove(toolbarItem);
            }
        }
    }
}
