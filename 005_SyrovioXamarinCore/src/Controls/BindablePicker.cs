/*
 * Extends the Xamarin.Forms Picker with a bindable ItemsSource and SelectedItem. The picker's
 * Items holds the string form of each source element, with null shown as an empty string. Items is
 * rebuilt whole when ItemsSource is replaced and updated piece by piece when an observable source
 * raises CollectionChanged. SelectedItem and SelectedIndex are kept in step in both directions by
 * position in ItemsSource, and PickerItemViewModel elements are matched and returned through their
 * Data.
 */
using System.Collections;
using System.Collections.Specialized;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
{
    public class BindablePicker : Picker
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(BindablePicker), null, BindingMode.OneWay, null, OnItemsSourcePropertyChanged);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(BindablePicker), null, BindingMode.TwoWay, null, OnSelectedItemPropertyChanged);

        /// <summary>
        /// Holds the one CollectionChanged subscription on the current source, so that it can be
        /// detached when ItemsSource is replaced.
        /// </summary>
        private NotifyCollectionChangedEventHandler _collectionChangedHandler;

        public BindablePicker()
        {
            SelectedIndexChanged += OnSelectedIndexChanged;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        private static void OnItemsSourcePropertyChanged(BindableObject bindable, object value, object newValue)
        {
            var picker = (BindablePicker) bindable;
            if (value is INotifyCollectionChanged oldCollection && picker._collectionChangedHandler != null)
            {
                oldCollection.CollectionChanged -= picker._collectionChangedHandler;
                picker._collectionChangedHandler = null;
            }
            if (newValue is INotifyCollectionChanged obsCollection)
            {
                // Reset rebuilds Items from the sender; otherwise new elements are appended and
                // old ones are removed by their string text.
                picker._collectionChangedHandler = (sender, args) =>
                {
                    if (args.Action == NotifyCollectionChangedAction.Reset)
                    {
                        picker.ReplaceItems((IEnumerable)sender);
                    }

                    if (args.NewItems != null)
                    {
                        foreach (var o in args.NewItems)
                        {
                            picker.Items.Add((o ?? "").ToString());
                        }
                    }

                    if (args.OldItems != null)
                    {
                        foreach (var o in args.OldItems)
                        {
                            picker.Items.Remove((o ?? "").ToString());
                        }
                    }
                };
                obsCollection.CollectionChanged += picker._collectionChangedHandler;
            }

            // Items is rebuilt from the new source even when it is null, which leaves the picker
            // empty.
            picker.ReplaceItems((IEnumerable)newValue);
        }

        private void ReplaceItems(IEnumerable source)
        {
            Items.Clear();
            if (source == null)
                return;
            foreach (var o in source)
            {
                Items.Add((o ?? "").ToString());
            }
        }

        static void OnSelectedItemPropertyChanged(BindableObject bindable, object value, object newValue)
        {
            var picker = (BindablePicker) bindable;

            if (picker.ItemsSource != null)
            {
                // IndexOf gives -1 for an item not in the source, which clears the picker's
                // selection. The lookup is skipped while ItemsSource is null and is not repeated
                // when the source arrives, so the selection only shows if ItemsSource is set
                // first.
                picker.SelectedIndex = picker.IndexOf(picker.SelectedItem);
            }
        }

        void OnSelectedIndexChanged(object sender, System.EventArgs eventArgs)
        {
            // An index of -1 (no selection, as after Items.Clear) leaves SelectedItem unchanged.
            // Otherwise the element at that position is written back, unwrapped to its Data. The
            // setter then re-enters OnSelectedItemPropertyChanged, which finds the same index.
            if (ItemsSource != null && SelectedIndex != -1)
            {
                SelectedItem = ElementAt(SelectedIndex);
            }
        }

        /// <summary>
        /// PickerItemViewModel elements compare by their Data, so a bound SelectedItem holds the
        /// payload rather than the wrapper; any other element uses object.Equals.
        /// </summary>
        private bool SpecialPickerItemEquals(object enumerableObj, object selectedItem)
        {
            if (enumerableObj is PickerItemViewModel picker)
            {
                return picker.Data.Equals(selectedItem);
            }

            return Equals(enumerableObj, selectedItem);
        }

        private object SpecialPickerItemGet(object obj)
        {
            if (obj is PickerItemViewModel picker)
            {
                return picker.Data;
            }

            return obj;
        }

        /// <summary>
        /// Linear scan of ItemsSource: for the source [a, b, c], b gives 1 and an absent object
        /// gives -1.
        /// </summary>
        int IndexOf(object obj)
        {
            var enumerator = ItemsSource.GetEnumerator();
            var index = 0;
            while (enumerator.MoveNext())
            {
                if (SpecialPickerItemEquals(enumerator.Current, obj))
                    return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Walks the source up to the given position and returns that element, unwrapped, or null
        /// when the index is past the end.
        /// </summary>
        object ElementAt(int index)
        {
            var enumerator = ItemsSource.GetEnumerator();
            var counter = 0;
            while (enumerator.MoveNext())
            {
                if (counter == index)
                {
                    return SpecialPickerItemGet(enumerator.Current);
                }
                counter++;
            }
            return null;
        }
    }
}
