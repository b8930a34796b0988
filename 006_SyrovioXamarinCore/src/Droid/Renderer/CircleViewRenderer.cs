/*
 * Draws a CircleView as a filled, anti-aliased circle centred in its drawing rectangle, converting
 * the radius from device-independent units to pixels.
 */
using System.ComponentModel;

using Android.Content;
using Android.Graphics;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Syrovio.Xamarin.Core.Controls;
using Android.Widget;

namespace Syrovio.Xamarin.Core.Droid.Renderer
{
public class CircleViewRenderer : BoxRenderer
{
	protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
	{
		base.OnElementChanged(e);

		// View groups skip drawing by default, so this flag must be cleared or Draw never runs.
		SetWillNotDraw(false);
		Invalidate();
	}

	protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		base.OnElementPropertyChanged(sender, e);

		// Only radius changes trigger a repaint here; other property changes are left to the base
		// renderer.
		if (e.PropertyName == CircleView.RadiusProperty.PropertyName)
		{
			Invalidate();
		}
	}

	public override void Draw(Canvas canvas)
	{
		var formsCircle = (CircleView)Element;

		var density = Forms.Context.Resources.DisplayMetrics.Density;
		// For example, radius 10 at density 2.0 draws a circle of 20 pixels.
		var currentRadius = (float)(formsCircle.Radius * density);
		var androidColor = formsCircle.Color.ToAndroid();

		using (var rect = new Rect())
		using (var paint = new Paint()
			{  AntiAlias = true,  Dither = true,  Color = androidColor })
		{
			GetDrawingRect(rect);
			var cx = rect.ExactCenterX();
			var cy = rect.ExactCenterY();

			canvas.DrawCircle(cx, cy, currentRadius, paint);
		}
	}
}
}
