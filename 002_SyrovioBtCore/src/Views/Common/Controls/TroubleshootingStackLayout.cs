/*
 * Shows one step view per item and keeps exactly one step open, the one for CurrentItem. Setting
 * CurrentItem runs UpdateCurrentItem through the property-changed callback. Adding items moves
 * CurrentItem to the last new item, so the newest step opens and earlier ones close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class TroubleshootingStackLayout : BindableStackLayout
    {
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(
            "CurrentItem", typeof(object), typeof(TroubleshootingStackLayout), default(object), BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                (bindable as TroubleshootingStackLayout).UpdateCurrentItem();
            });

        public object CurrentItem
        {
            get => GetValue(CurrentItemProperty);
            set => SetValue(CurrentItemProperty, value);
        }

        /// <summary>
        /// One reusable empty view that AddItems adds and removes at once; it is never kept in
        /// Children.
        /// </summary>
        private readonly View _dummyView = new ContentView();

        public TroubleshootingStackLayout()
        {
            Padding = new Thickness(5);
        }

        /// <summary>
        /// Relies on Children matching ItemsSource one to one, in the same order; a CurrentItem not in
        /// ItemsSource closes every step. For example, with three items and the second one
        /// current, the index is 1: child 0 closes, child 1 opens and child 2 closes. Children that
        /// are not BaseStepView are skipped.
        /// </summary>
        private void UpdateCurrentItem()
        {
            int indexSelected = ItemsSource.IndexOf(CurrentItem);

            for (int i = 0; i < indexSelected; i++)
            {
                if (Children[i] is BaseStepView stepView)
                {
                    stepView.State = StepState.Closed;
                }
            }

            if (indexSelected >= 0 && Children[indexSelected] is BaseStepView view)
            {
                view.State = StepState.Opened;
            }

            for (int i = indexSelected + 1; i < ItemsSource.Count; i++)
            {
                if (Children[i] is BaseStepView stepView)
                {
                    stepView.State = StepState.Closed;
                }
            }
        }

        protected override void AddItems(IList items)
        {
            base.AddItems(items);

            if (items == null || items.Count < 1) return;
            // A bindable property's changed callback fires only when the value differs, so if the
            // last item is already current the step states are not recomputed here.
            CurrentItem = items[items.Count - 1];

            // On android this is necessary for some reason so that the
            // StackLayout is redrawn after being recreated
            Children.Add(_dummyView);
            Children.Remove(_dummyView);
        }
    }
}
