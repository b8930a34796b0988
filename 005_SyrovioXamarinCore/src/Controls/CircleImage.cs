/*
 * Declares bindable border thickness, border colour and fill colour for a round image built on the
 * MR.Gestures image, with defaults of 0, white and transparent. The class only stores and returns
 * these values and draws nothing itself.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
{
    public class CircleImage : MR.Gestures.Image
    {
        /// <summary>
        /// The default of 0 requests no border width.
        /// </summary>
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(int), typeof(CircleImage), default(int));
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CircleImage), Color.White);
        public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CircleImage), Color.Transparent);

        public int BorderThickness
        {
            get { return (int) GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color) GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color) GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

	}
}
