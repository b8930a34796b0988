/*
 * Image renderer for CircleImage that draws the image clipped to a circle over a fill color, with
 * an optional border stroke. DrawChild takes the radius from the smaller side and shrinks it by
 * half the border. It then clips to that circle, paints the fill, lets the base draw the image
 * inside the clip, restores the canvas and strokes the border on the same circle. Changes to
 * border color, border thickness or fill color invalidate the view so this runs again, and any
 * exception falls back to plain base drawing.
 */
using System;
using System.ComponentModel;
using Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Graphics = Android.Graphics;
using AGraphics = Android.Graphics;
using Canvas = Android.Graphics.Canvas;

namespace Syrovio.Bt.Core.Droid.Renderer
{
    [global::Android.Runtime.Preserve(AllMembers = true)]
    public class ImageCircleRenderer : ImageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged (e);

            if (e.OldElement == null) 
            {
                // When unobscured drawing caches are enabled, clip paths will not work properly. 
                //http://stackoverflow.com/questions/33307213/android-l-preview-and-path-or-arc-on-canvas/36104342#36104342
                if ((int)global::Android.OS.Build.VERSION.SdkInt < 21) 
                {
                    this.SetLayerType (global::Android.Views.LayerType.Software, null);
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == CircleImage.BorderColorProperty.PropertyName ||
                e.PropertyName == CircleImage.BorderThicknessProperty.PropertyName ||
                e.PropertyName == CircleImage.FillColorProperty.PropertyName)
            {
                this.Invalidate();
            }
        }

        protected override bool DrawChild(Canvas canvas, global::Android.Views.View child, long drawingTime)
        {
            try
            {
                //Try to create a circle clip path that fills the smallest dimension
                //If the view is rectangular then it will be cut off.
                var radius = Math.Min(Width, Height) / 2;
                // Casting assumes the element is a CircleImage; anything else throws and takes the
                // fallback path.
                float borderWidth = ((CircleImage)Element).BorderThickness;
                int borderWidthFinal = 0;

                if (borderWidth > 0)
                {
                    float density = Forms.Context.Resources.DisplayMetrics.Density;
                    // Thickness in density-independent units becomes pixels, plus 0.5 and rounded
                    // up: 2 at density 3 gives ceil(6.5) = 7.
                    borderWidthFinal =
                        (int) Math.Ceiling(borderWidth*density + 0.5f); //density-independent pixel
                }
                // Integer math: a 200 by 150 view gives radius 75, and a 7 pixel border removes 3,
                // leaving 72, so the stroke, centered on the path, stays inside the view.
                radius -= borderWidthFinal/2;
                var path = new global::Android.Graphics.Path();
                path.AddCircle(Width/2.0f, Height/2.0f, radius,
                    global::Android.Graphics.Path.Direction.Ccw);

                // Save and Restore limit the clip to the fill and image, so the border drawn after
                // Restore is not clipped.
                canvas.Save();
                canvas.ClipPath(path);

                //make background transparent
                var paint = new Android.Graphics.Paint
                {
                    AntiAlias = true
                };
                paint.SetStyle(Android.Graphics.Paint.Style.Fill);
                paint.Color = ((CircleImage) Element).FillColor.ToAndroid();
                canvas.DrawPath(path, paint);
                paint.Dispose();

                bool result = base.DrawChild(canvas, child, drawingTime);
                canvas.Restore();

                //Redraw clip path for border
                path = new Android.Graphics.Path();
                // Here the center uses integer division, unlike the float center of the clip path.
                path.AddCircle(Width / 2, Height / 2, radius, Graphics.Path.Direction.Ccw);
                
                //Draw border
                if (borderWidthFinal > 0)
                {
                    paint = new AGraphics.Paint();
                    paint.AntiAlias = true;
                    paint.StrokeWidth = borderWidthFinal;
                    paint.SetStyle(AGraphics.Paint.Style.Stroke);

                    paint.Color = ((CircleImage) Element).BorderColor.ToAndroid();
                    canvas.DrawPath(path, paint);
                    paint.Dispose();
                }
                path.Dispose();
                return result;
            }
            catch (Exception ex)
            {
                Helpers.Logger.Current.Exception("Unable to create circle image: ", ex);
            }
            return base.DrawChild(canvas, child, drawingTime);
        }
    }
}
