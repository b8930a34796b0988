/*
 * Fills a StackLayout with one child view per element of a bindable IList. Each view type is found
 * by replacing "ViewModel" with "View" in the element's type name and searching the element's
 * assembly for that name, ignoring case. Each child gets its element as BindingContext. On
 * CollectionChanged, adds append views, removes drop the child bound to the removed element, and
 * other changes rebuild everything. The propertyChanging callback detaches the old list before
 * propertyChanged attaches the new one.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Extensions;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
{
    public class BindableStackLayout : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IList), typeof(BindableStackLayout), propertyChanged: (bindableObject, oldValue, newValue) => { ((BindableStackLayout) bindableObject).ItemsSourceChanged(); }, propertyChanging: (bindableObject, oldValue, newValue) => { ((BindableStackLayout) bindableObject).ItemsSourceChanging(); });

        public IList ItemsSource
        {
            get => (IList) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        protected virtual void ItemsSourceChanged()
        {
            Children.Clear();

            if (ItemsSource == null)
            {
                return;
            }

            AddItems(ItemsSource);

            var list = ItemsSource as INotifyCollectionChanged;
            if (list != null)
            {
                list.CollectionChanged += ItemsSourceCollectionChanged;
            }
        }

        /// <summary>
        /// Views are appended in list order. An element with no matching view type makes LoadView
        /// return null, and the method then throws, so every element type needs a counterpart view;
        /// a null element throws at GetType.
        /// </summary>
        protected virtual void AddItems(IList items)
        {
            foreach (var obj in items)
            {
                var child = LoadView(obj.GetType());
                if (child == null)
                {
                    throw new Exception($"Failed to create stpe view for viewmodel {obj.GetType().Name}");
                }

                child.BindingContext = obj;
                Children.Add(child);
            }
        }

        protected virtual void ItemsSourceChanging()
        {
            var list = ItemsSource as INotifyCollectionChanged;
            if (list != null)
            {
                list.CollectionChanged -= ItemsSourceCollectionChanged;
            }
        }

        /// <summary>
        /// Add events append the new views at the end of Children, while Replace, Move and Reset
        /// rebuild all children from the current ItemsSource.
        /// </summary>
        protected virtual void ItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItems(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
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
                // Matches on BindingContext by reference; First throws InvalidOperationException
                // when no child is bound to the removed element.
                var element = Children.First(c => c.BindingContext == item);
                Children.Remove(element);
            }
        }

        private View LoadView(Type viewModelType)
        {
            var viewType = GetViewType(viewModelType);
            if (viewType == null)
            {
                Logger.Current.Debug($"View not found for {viewModelType.Name}");
                return null;
            }

            // The view type needs a public parameterless constructor; a type that is not a View
            // gives null after an error is logged.
            var view = Activator.CreateInstance(viewType) as View;
            if (view == null)
            {
                Logger.Current.Error($"StackPanel: Failed to create View {viewModelType.Name}");
            }

            return view;
        }

        /// <summary>
        /// For example, OrderStepViewModel becomes OrderStepView. Replace changes every occurrence
        /// of the text, and the first type with that name returned by CreatableTypes wins.
        /// </summary>
        protected virtual Type GetViewType(Type viewModelType)
        {
            var viewName = viewModelType.Name.Replace("ViewModel", "View");
            return viewModelType.GetTypeInfo().Assembly.CreatableTypes().FirstOrDefault(t => string.Equals(t.Name, viewName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
