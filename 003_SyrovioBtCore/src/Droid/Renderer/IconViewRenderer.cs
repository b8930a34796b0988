/*
 * Displays an IconView as a native ImageView showing a drawable resource tinted with the element's
 * Foreground colour. The drawable is reloaded and retinted when an element is attached and
 * whenever Source or Foreground changes. After each update the element is told that its native
 * size changed, so Forms can lay it out again. A disposed flag stops updates that arrive after
 * disposal.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FormsIconView = Syrovio.Bt.Core.Views.Common.Controls.IconView;

namespace Syrovio.Bt.Core.Droid.Renderer
{
    public class IconViewRenderer : ViewRenderer<FormsIconView, ImageView>
    {
        private bool _isDisposed;

        public IconViewRenderer(Context context) : base(context)
        {
            // With AutoPackage off, the base renderer does not add child renderers inside the
            // native view.
            AutoPackage = false;
        }

        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns here, so the base disposal runs only once.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FormsIconView> e)
        {
            base.OnElementChanged(e);
            // A native ImageView is created only on first attachment. When the renderer is reused
            // for another element, the existing control is kept.
            if (e.OldElement == null)
            {
                SetNativeControl(new ImageView(Context));
            }

            UpdateBitmap(e.OldElement);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == FormsIconView.SourceProperty.PropertyName)
            {
                UpdateBitmap();
                return;
            }

            if (e.PropertyName == FormsIconView.ForegroundProperty.PropertyName)
            {
                UpdateBitmap();
            }
        }

        private void UpdateBitmap(FormsIconView previous = null)
        {
            if (_isDisposed)
            {
                return;
            }

            // An empty or whitespace Source leaves the previous image in place rather than
            // clearing it.
            if (string.IsNullOrWhiteSpace(Element.Source))
            {
                return;
            }

            // Mutate gives this drawable its own state, so the filter and alpha set below do not
            // change other uses of the same resource.
            var imageDrawable = ResourceManager.GetDrawable(Resources, Element.Source).Mutate();
            // LightingColorFilter multiplies each channel by Foreground and then adds Foreground.
            // A black pixel therefore becomes exactly the Foreground colour, and lighter pixels
            // come out brighter. The Foreground alpha becomes the drawable's alpha, e.g. an alpha
            // of 128 shows the icon at about half opacity.
            imageDrawable.SetColorFilter(new LightingColorFilter(Element.Foreground.ToAndroid(), Element.Foreground.ToAndroid()));
            imageDrawable.Alpha = Element.Foreground.ToAndroid().A;

            Control.SetImageDrawable(imageDrawable);

            ((IVisualElementController)Element).NativeSizeChanged();
        }
    }
}
