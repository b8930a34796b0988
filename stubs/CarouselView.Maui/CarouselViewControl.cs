// Stand-in for CarouselView.Maui (CarouselViewControl): shows the item at Position, a view as it is, any other
// item through ItemTemplate.
using System.Collections;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CarouselView.Maui
{
    /// <summary>Pages through its items one at a time.</summary>
    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CarouselViewControl), null, propertyChanged: Refresh);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), null, propertyChanged: Refresh);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay, propertyChanged: Refresh);
        /// <summary>
        /// Stored only: this stub has no swipe gesture, so IsSwipeEnabled changes nothing, while
        /// the library's carousel moves Position when the user swipes.
        /// </summary>
        public static readonly BindableProperty IsSwipeEnabledProperty = BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(CarouselViewControl), true);
        /// <summary>
        /// ShowIndicators and the tint colour are stored only and no page indicators are drawn,
        /// unlike the library, which shows indicator dots when ShowIndicators is true.
        /// </summary>
        public static readonly BindableProperty ShowIndicatorsProperty = BindableProperty.Create(nameof(ShowIndicators), typeof(bool), typeof(CarouselViewControl), false);
        public static readonly BindableProperty CurrentPageIndicatorTintColorProperty = BindableProperty.Create(nameof(CurrentPageIndicatorTintColor), typeof(Color), typeof(CarouselViewControl), null);

        public IList ItemsSource
        {
            get => (IList)this.GetValue(ItemsSourceProperty);
            set => this.SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)this.GetValue(ItemTemplateProperty);
            set => this.SetValue(ItemTemplateProperty, value);
        }

        public int Position
        {
            get => (int)this.GetValue(PositionProperty);
            set => this.SetValue(PositionProperty, value);
        }

        public bool IsSwipeEnabled
        {
            get => (bool)this.GetValue(IsSwipeEnabledProperty);
            set => this.SetValue(IsSwipeEnabledProperty, value);
        }

        public bool ShowIndicators
        {
            get => (bool)this.GetValue(ShowIndicatorsProperty);
            set => this.SetValue(ShowIndicatorsProperty, value);
        }

        public Color CurrentPageIndicatorTintColor
        {
            get => (Color)this.GetValue(CurrentPageIndicatorTintColorProperty);
            set => this.SetValue(CurrentPageIndicatorTintColorProperty, value);
        }

        private static void Refresh(BindableObject bindable, object oldValue, object newValue)
        {
            var carousel = (CarouselViewControl)bindable;
            var items = carousel.ItemsSource;
            if (items == null || carousel.Position < 0 || carousel.Position >= items.Count)
            {
                carousel.Content = null;
                return;
            }

            var item = items[carousel.Position];
            if (item is View view)
            {
                carousel.Content = view;
                return;
            }

            var template = carousel.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, carousel) : carousel.ItemTemplate;
            if (template?.CreateContent() is View content)
            {
                content.BindingContext = item;
                carousel.Content = content;
            }
        }
    }
}
