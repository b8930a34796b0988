/*
 * Forces buttons onto a single line and colours their text from the shared Styles, with one colour
 * when enabled and another when disabled. SetColor runs when an element is attached, whenever
 * IsEnabled changes and on every draw. Each time it writes the colour to both the Forms element
 * and the native button.
 */
using Android.Content;
using Android.Graphics;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;

namespace Syrovio.Bt.Core.Droid.Renderer
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        public CustomButtonRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // Because the colour is reapplied after each draw, any TextColor set elsewhere on the
            // element is replaced at the next draw.
            SetColor();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
            {
                SetColor();
            }

            base.OnElementPropertyChanged(sender, e);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            SetColor();
        }

        private void SetColor()
        {
            if (Element == null)
                return;

            var textColor = Element.IsEnabled ? Styles.ButtonTextColor : Styles.ButtonDisabledTextColor;
            
            if (Element != null)
            { 
                Element.TextColor = textColor;
            }

            if (Control != null)
            {
                Control.SetSingleLine(true);
                Control.SetTextColor(ColorExtensions.ToAndroid(textColor));
            }
        }
    }
}
