/*
 * A toolbar item that hides by removing itself from its page's ToolbarItems and shows by inserting
 * itself back near its old position. Every visibility change goes through OnIsVisibleChanged,
 * which records the item's index when it is removed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
{
    public class HideableToolbarItem : ToolbarItem
    {
        public HideableToolbarItem()
        {
            InitVisibility();
        }

        /// <summary>
        /// Position recorded at the last removal. It starts at 0, so a first show inserts the item
        /// at the front.
        /// </summary>
        int Index { get; set; }

        // visibility option
        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        /// <summary>
        /// Waits briefly so the item has a Parent, then applies the current IsVisible once. The
        /// change callback does not run while IsVisible stays at its default false.
        /// </summary>
        private async void InitVisibility()
        {
            await Task.Delay(10);
            OnIsVisibleChanged(this, false, IsVisible);
        }

        private static void OnIsVisibleChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            HideableToolbarItem Item = bindable as HideableToolbarItem;
            var Page = Item.Parent as ContentPage;

            // Items whose parent is not a ContentPage are left alone.
            if (Page == default(ContentPage)) { return; }

            var Toolbar = Page.ToolbarItems;

            bool isVisible = (bool)newvalue;

            var visualItemsIndex = Toolbar.IndexOf(Item);

            if (isVisible && visualItemsIndex < 0)
            {
                // Clamped to the current count: a saved index of 3 with one item left inserts at
                // position 1, the end.
                Toolbar.Insert(Math.Min(Item.Index, Toolbar.Count), Item);
            }
            else if (!isVisible && visualItemsIndex >= 0)
            {
                Item.Index = visualItemsIndex;
                Toolbar.Remove(Item);
            }
        }

        // To control the visibility
        public static BindableProperty IsVisibleProperty =
            BindableProperty.Create("IsVisible", typeof(bool), typeof(HideableToolbarItem), default(bool),
                propertyChanged: OnIsVisibleChanged);
    }
}
