/*
 * A list cell whose IsExpanded flag makes the row be measured again whenever the flag changes, so
 * a bound view can grow or shrink the cell.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
{
    public class ExpandableViewCell : ViewCell
    {
        public double NormalHeight { get; set; }

        public double ExpandedHeight { get; set; }

        /// <summary>
        /// Defaults to true, and the callback runs only when the value actually changes.
        /// </summary>
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(
            "IsExpanded",
            typeof(bool),
            typeof(ExpandableViewCell),
            true,
            BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                (bindable as ViewCell)?.ForceUpdateSize();
            });

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
    }
}
