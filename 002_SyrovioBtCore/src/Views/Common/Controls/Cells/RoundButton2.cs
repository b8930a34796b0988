using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls.Cells
{
    /// <summary>
    /// A centered button that appears circular when its diameter is set.
    /// </summary>
    public class RoundButton2 : Button
    {
        private int _diameter;
        /// <summary>
        /// Gets or sets the diameter of the "button".  
        /// 
        /// When you set the diameter, the CornerRadius, WidthRequest, and HeightRequest 
        /// properties are also set.
        /// </summary>
        public int Diameter
        {
            get
            {
                return _diameter;
            }
            set
            {
                _diameter = value;
                this.HeightRequest = _diameter;
                this.WidthRequest = _diameter;
                this.CornerRadius = _diameter / 2;
            }
        }

        public RoundButton2()
        {
            this.HorizontalOptions = LayoutOptions.Center;
            this.VerticalOptions = LayoutOptions.Center;
            this.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
        }
    }
}
