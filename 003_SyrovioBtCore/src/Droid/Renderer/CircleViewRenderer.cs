/*
 * Draws a CircleView as a filled, anti-aliased circle centred in its view, in place of the
 * rectangle a BoxView normally paints. The radius comes from the element in device-independent
 * units and is scaled by the screen density. A change to Radius triggers a redraw.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Syrovio.Bt.Core.Views.Common.Controls;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;

namespace Syrovio.Bt.Core.Droid.Renderer
{
    public class CircleViewRenderer : BoxRenderer
    {
        public CircleViewRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
        {
            base.OnElementChanged(e);
            // A view with this flag set never has Draw called, so clearing it is what lets the
            // circle appear at all.
            SetWillNotDraw(false);
            Invalidate();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == CircleView.RadiusProperty.PropertyName)
            {
                Invalidate();
            }
        }

        public override void Draw(Canvas canvas)
        {
            var element = (CircleView)Element;

            var density = Forms.Context.Resources.DisplayMetrics.Density;
            // E.g. Radius 20 on a screen with density 2.0 gives a circle with a 40-pixel radius.
            var radius = (float)(element.Radius * density);
            var backgroundColor = ColorExtensions.ToAndroid(element.Color);

            using (var rect = new Rect())
            using (var paint = new Paint { AntiAlias = true, Dither = true, Color = backgroundColor })
            {
                GetDrawingRect(rect);
                var x = rect.ExactCenterX();
                var y = rect.ExactCenterY();
                canvas.DrawCircle(x, y, radius, paint);
            }
        }
    }
}
