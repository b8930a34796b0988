/*
 * An image renderer that draws its image clipped to a circle, with a fill colour behind it and an
 * optional border ring. Border colour, thickness and fill are read from the CircleImage element. A
 * change to any of these three properties invalidates the view so DrawChild runs again. Below API
 * level 21 the view uses a software layer, so the path clip is done on the software canvas. Any
 * failure while drawing is logged, and the image is then drawn with the default, unclipped
 * drawing.
 */
using Android.Support.Design.Widget;
using System;
using Android.Graphics;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Syrovio.Xamarin.Core.Droid.Renderer
{
        [Android.Runtime.Preserve(AllMembers = true)]
        public class ImageCircleRenderer : ImageRenderer
        {
            protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
            {
                base.OnElementChanged(e);

                // The layer type is set only when an element is first attached, not when one
                // element replaces another.
                if (e.OldElement == null)
                {
                    if ((int)Android.OS.Build.VERSION.SdkInt < 21) // Android.OS.BuildVersionCodes.Lollipop
                        SetLayerType(Android.Views.LayerType.Software, null);
                }
            }

            protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                base.OnElementPropertyChanged(sender, e);

                if (e.PropertyName == CircleImage.BorderColorProperty.PropertyName ||
                    e.PropertyName == CircleImage.BorderThicknessProperty.PropertyName ||
                    e.PropertyName == CircleImage.FillColorProperty.PropertyName)
                {
                    Invalidate();
                }
            }

            protected override bool DrawChild(Canvas canvas, Android.Views.View child, long drawingTime)
            {
                try
                {
                    // The radius uses integer division on the smaller side. For example, a 101 by
                    // 80 view gives a radius of 40.
                    var radius = Math.Min(Width, Height) / 2;
                    float borderThickness = ((CircleImage)Element).BorderThickness;
                    int strokeWidth = 0;
                    Path path;
                    Paint paint;

                    if (borderThickness > 0)
                    {
                        // The thickness is multiplied by the screen density to get pixels. For
                        // example, a thickness of 2 at density 3 gives ceil(6.5) = 7 pixels.
                        var borderWidth = Forms.Context.Resources.DisplayMetrics.Density;
                        strokeWidth = (int)Math.Ceiling(borderThickness * borderWidth + .5f);
                    }

                    // The radius is reduced by half the stroke so the ring stays inside the view.
                    // For example, 40 - 7 / 2 = 37.
                    radius = radius - strokeWidth / 2;

                    // Path area to fill image in
                    path = new Path();
                    // The clip circle is centred in floating point. The border circle below uses
                    // integer centres, so for odd sizes the two can differ by half a pixel.
                    path.AddCircle(Width / 2f, Height / 2f, radius, Path.Direction.Ccw);

                    // Save and Restore limit the clip to the fill and the image, so the border
                    // ring afterwards is drawn without it.
                    canvas.Save();
                    canvas.ClipPath(path);

                    // Paint background color
                    paint = new Paint { AntiAlias = true };
                    paint.SetStyle(Paint.Style.Fill);
                    paint.Color = ((CircleImage)Element).FillColor.ToAndroid();
                    // The fill is painted before the image, so see-through parts of the image show
                    // FillColor.
                    canvas.DrawPath(path, paint);
                    paint.Dispose();

                    // Draw image
                    var result = base.DrawChild(canvas, child, drawingTime);

                    canvas.Restore();

                    // Path area to draw stroke around circle
                    path = new Path();
                    path.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);
                    
                    // No ring is drawn when the thickness is 0 or less.
                    if (strokeWidth > 0)
                    {
                        // Stroke cirlce border
                        paint = new Paint();
                        paint.AntiAlias = true;
                        paint.StrokeWidth = strokeWidth;
                        paint.SetStyle(Paint.Style.Stroke);
                        paint.Color = ((CircleImage)Element).BorderColor.ToAndroid();
                        canvas.DrawPath(path, paint);
                        paint.Dispose();
                    }
                    
                    path.Dispose();

                    return result;
                }
                catch (Exception ex)
                {
                    // This also catches an element that is not a CircleImage, because the casts
                    // above then throw.
                    Logger.Current.Exception("Unable to create circle image: ", ex);
                }

                return base.DrawChild(canvas, child, drawingTime);
            }
        }
}
