/*
 * A BoxView sized by a bindable Radius: setting Radius writes twice its value into both the height
 * and width requests, so the box is square.
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    public class CircleView : BoxView
    {
        /// <summary>
        /// The default of -1.0 never runs the callback, so no size is requested until Radius is
        /// assigned.
        /// </summary>
        public static readonly BindableProperty RadiusProperty =
            BindableProperty.Create(nameof(Radius), typeof(double), typeof(CircleView), -1.0,
                propertyChanged: OnRadiusPropertyChanged);

        private static void OnRadiusPropertyChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (newValue == oldValue)
            {
                return;
            }

            // Example: Radius 12 gives length 24 for both requests.
            var length = (double) newValue * 2;

            bindableObject.SetValue(HeightRequestProperty, length);
            bindableObject.SetValue(WidthRequestProperty, length);
        }

        public double Radius
        {
            get => (double) GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }
    }
}
