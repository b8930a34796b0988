/*
 * A list cell with an IsExpanded flag that asks the list to re-measure the row whenever the flag
 * changes. The two height properties are plain values and are not bindable.
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class ExpandableViewCell : ViewCell
    {
        public double NormalHeight { get; set; }
        public double ExpandedHeight { get; set; }

        /// <summary>
        /// Defaults to true; the callback calls ForceUpdateSize so the row height is recomputed.
        /// </summary>
        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(ExpandableViewCell), true,
                propertyChanged: (bindable, value, newValue) =>
                {
                    (bindable as ViewCell)?.ForceUpdateSize();
                });

        public bool IsExpanded
        {
            get => (bool) GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// A list makes its cells from templates outside the page's tree, so a cell checks its
        /// [Permission] when the list takes it.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            BaseView.HideIfNotPermitted(this);
        }
    }
}
