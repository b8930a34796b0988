/*
 * Round slider for color temperature with its own background image and a starting rotation of 16;
 * it shows the value in kelvin.
 */
namespace Syrovio.Xamarin.Core.Controls.Slider
{
	public class ColorTemperatureSlider : RoundSliderBase
	{
		protected override string ControlBackgroundImageSource
		{
			get
			{
                return "temperaturelevelslider.png";
            }
		}

		protected override int StartingRotationAngle { get; } = 16;

		protected override void OnBallPositionChanged()
        {
            base.OnBallPositionChanged();

            // "#.###" keeps at most three decimals, so 2700.5 shows as "2700.5 K".
            var textValue = $"{Value:#.###} K";
            SetSliderCentralText(textValue);
            SetLevelStatusBallText(textValue);
        }
    }
}
