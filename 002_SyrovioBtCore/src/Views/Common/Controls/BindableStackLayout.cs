/*
 * Fills a stack with one view per item of a bound list, choosing each view's type by name from its
 * item's type and giving the item to the view as its binding context. When the bound list raises
 * collection change events, added and removed items are mirrored as children. Before a new list is
 * assigned, the handler is detached from the old one, and then the children are rebuilt from the
 * new list.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.ViewModels;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class BindableStackLayout : StackLayout
    {
        /// <summary>Identifies the ItemsSource bindable property.</summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource",
                typeof(IList),
                typeof(BindableStackLayout),
                default(IList),
                BindingMode.OneWay,
                null,
                (bindableObject, oldValue, newValue) => ((BindableStackLayout)bindableObject).ItemsSourceChanged(),
                (bindableObject, oldValue, newValue) => ((BindableStackLayout)bindableObject).ItemsSourceChanging());

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Runs after the new list is set; children are cleared first, so a null list leaves the
        /// stack empty.
        /// </summary>
        protected virtual void ItemsSourceChanged()
        {
            Children.Clear();
            if (ItemsSource == null)
            {
                return;
            }
            AddItems(ItemsSource);
            if (ItemsSource is INotifyCollectionChanged notifiableCollection)
            {
                notifiableCollection.CollectionChanged += ItemsSourceCollectionChanged;
            }
        }

        protected virtual void AddItems(IList items)
        {
            foreach (var item in items)
            {
                // A missing or unusable view type makes LoadView return null, which aborts the
                // whole add with an exception and keeps the items already added as children.
                var view = LoadView(item.GetType());
                if (view == null)
                {
                    throw new Exception("Failed to create stpe view for viewmodel "+ item.GetType().Name);
                }
                view.BindingContext = item;
                Children.Add(view);
            }
        }

        /// <summary>
        /// Runs before the value changes, so ItemsSource here is still the old list and the handler
        /// is removed from it.
        /// </summary>
        protected virtual void ItemsSourceChanging()
        {
            if (ItemsSource is INotifyCollectionChanged oldNotifyCollection)
            {
                oldNotifyCollection.CollectionChanged -= ItemsSourceCollectionChanged;
            }
        }

        protected virtual void ItemsSourceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Added items are appended at the end regardless of their index; Replace, Move and
            // Reset rebuild the children from the list.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    AddItems(e.NewItems);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldItems);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    Children.Clear();
                    AddItems(ItemsSource);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected virtual void RemoveItems(IList items)
        {
            foreach (var item in items)
            {
                // Matches by reference to the item set as binding context; First throws when no
                // child carries the item.
                var child = Children.First(c => c.BindingContext == item);
                Children.Remove(child);
            }
        }

        private View LoadView(Type viewModelType)
        {
            var viewType = GetViewType(viewModelType);
            if (viewType == null)
            {
                Logger.Current.Debug("View not found for " + viewModelType.Name);
                return null;
            }

            // Needs a public parameterless constructor, and a type that is not a View gives null
            // here.
            var view = Activator.CreateInstance(viewType) as View;
            if (view == null)
            {
                Logger.Current.Error("StackPanel: Failed to create View " + viewModelType.Name);
            }
            return view;
        }

        protected virtual Type GetViewType(Type viewModelType)
        {
            // Example: LampViewModel becomes LampView, matched ignoring case among the types
            // CreatableTypes returns from the view model's assembly; every occurrence of ViewModel
            // in the name is replaced.
            var viewName = viewModelType.Name.Replace("ViewModel", "View");
            var viewAssembly = viewModelType.GetTypeInfo().Assembly;
            var filteredTypes = viewAssembly.CreatableTypes();
            var viewType = filteredTypes.FirstOrDefault(t => string.Equals(t.Name, viewName, StringComparison.OrdinalIgnoreCase));
            return viewType;
        }
    }
}
