/*
 * Lets a picker bind to a list and to a selected object. Each source item is shown as its ToString
 * text, with null shown as empty text, and the selected index is translated to and from the bound
 * object. When a source item is a PickerItemViewModel, its Data is what SelectedItem holds and
 * what it is compared with. Changes flow from SelectedItem through IndexOf to SelectedIndex, and
 * from a user pick through ElementAt back to SelectedItem.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class BindablePicker : Picker
    {
        /// <summary>Identifies the SelectedItem bindable property.</summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create("SelectedItem", typeof (object), typeof (BindablePicker), default(object),
                BindingMode.TwoWay, null, OnSelectedItemPropertyChanged);

        /// <summary>Identifies the ItemsSource bindable property.</summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof (IEnumerable), typeof (BindablePicker), default(object),
                BindingMode.OneWay, null, OnItemsSourcePropertyChanged);

        private NotifyCollectionChangedEventHandler _collectionChangedHandler;

        public BindablePicker()
        {
            SelectedIndexChanged += OnSelectedIndexChanged;
            TextColor = Styles.ControlTextColor;
            BackgroundColor = Styles.ControlBackgroundColor;
        }

        /// <summary>
        /// ItemsSource
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The selected item.
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void OnItemsSourcePropertyChanged(BindableObject bindable, object value, object newValue)
        {
            var picker = (BindablePicker) bindable;
            if (value is INotifyCollectionChanged oldCollection && picker._collectionChangedHandler != null)
            {
                oldCollection.CollectionChanged -= picker._collectionChangedHandler;
                picker._collectionChangedHandler = null;
            }
            var notifyCollectionChanged = newValue as INotifyCollectionChanged;
            if (notifyCollectionChanged != null)
            {
                // Added items are appended at the end whatever their position in the source.
                // Removed items are matched by their text, so the first entry with equal text is
                // the one removed.
                picker._collectionChangedHandler = (sender, args) =>
                {
                    if (args.Action == NotifyCollectionChangedAction.Reset)
                    {
                        picker.ReplaceItems((IEnumerable)sender);
                    }
                    if (args.NewItems != null)
                    {
                        foreach (var i in args.NewItems)
                        {
                            picker.Items.Add((i ?? "").ToString());
                        }
                    }
                    if (args.OldItems != null)
                    {
                        foreach (var i in args.OldItems)
                        {
                            picker.Items.Remove((i ?? "").ToString());
                        }
                    }
                };
                notifyCollectionChanged.CollectionChanged += picker._collectionChangedHandler;
            }

            // Each new source replaces all existing entries.
            picker.ReplaceItems((IEnumerable)newValue);
        }

        private void ReplaceItems(IEnumerable source)
        {
            Items.Clear();
            if (source == null)
            {
                return;
            }
            foreach (var i in source)
            {
                Items.Add((i ?? "").ToString());
            }
        }

        private static void OnSelectedItemPropertyChanged(BindableObject bindable, object value, object newValue)
        {
            var picker = (BindablePicker) bindable;
            // Without a source the value is stored but no index is chosen, and a later source
            // change does not apply it.
            if (picker.ItemsSource != null)
            {
                // A value that is not found gives -1, which clears the shown selection without
                // changing SelectedItem, since OnSelectedIndexChanged ignores -1.
                picker.SelectedIndex = picker.IndexOf(picker.SelectedItem);
            }
        }

        private void OnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            if (ItemsSource != null && SelectedIndex != -1)
            {
                // Example: for a source of PickerItemViewModels with Data 5 and 7, picking index 1
                // stores 7, and setting SelectedItem to 7 later maps back to index 1.
                SelectedItem = ElementAt(SelectedIndex);
            }
        }

        private bool SpecialPickerItemEquals(object enumerableObj, object selectedItem)
        {
            var item = enumerableObj as PickerItemViewModel;
            if (item != null)
            {
                return item.Data.Equals(selectedItem);
            }
            return Equals(enumerableObj, selectedItem);
        }


        private object SpecialPickerItemGet(object obj)
        {
            var item = obj as PickerItemViewModel;
            if (item != null)
            {
                return item.Data;
            }
            return obj;
        }

        /// <summary>
        /// Walks the source in order and returns the position of the first item whose Data, or the
        /// item itself, equals obj, or -1 when none does.
        /// </summary>
        private int IndexOf(object obj)
        {
            var e = ItemsSource.GetEnumerator();
            int index = 0;
            while (e.MoveNext())
            {
                if (SpecialPickerItemEquals(e.Current, obj))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Returns the unwrapped item at that position, or null when the index lies past the end.
        /// </summary>
        private object ElementAt(int index)
        {
            var e = ItemsSource.GetEnumerator();
            int myIndex = 0;
            while (e.MoveNext())
            {
                if (myIndex == index)
                {
                    return SpecialPickerItemGet(e.Current);
                }
                myIndex++;
            }
            return null;
        }
    }
}
