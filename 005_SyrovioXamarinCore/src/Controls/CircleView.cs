/*
 * A BoxView whose Radius property drives both its width and height requests.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
{
    public class CircleView : BoxView
    {
        /// <summary>
        /// The -1 default raises no change callback, so the size requests stay untouched until
        /// Radius is assigned.
        /// </summary>
        public static readonly BindableProperty RadiusProperty = BindableProperty.Create(nameof(Radius), typeof(double), typeof(CircleView), -1.0, propertyChanged: OnRadiusPropertyChanged);


        private static void OnRadiusPropertyChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (newValue == oldValue) return;

            // The diameter is requested for both sides; for example, a radius of 12 requests a 24
            // by 24 box.
            var newRadius = (double) newValue*2;
            bindableObject.SetValue(HeightRequestProperty, newRadius);
            bindableObject.SetValue(WidthRequestProperty, newRadius);
        }

        public double Radius
        {
            get { return (double) GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }
    }
}
