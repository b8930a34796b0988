/*
 * Round slider that shows its value as a percentage on both the center label and the status ball
 * after the base handles ball movement.
 */
namespace Syrovio.Xamarin.Core.Controls.Slider
{
	public class LightSlider : RoundSliderBase
	{
		protected override string ControlBackgroundImageSource
		{
			get
			{
                return "sliderBk.png";
			}
		}

		protected override void OnBallPositionChanged()
		{
			base.OnBallPositionChanged();

			var textValue = $"{Value} %";
			SetSliderCentralText(textValue);
			SetLevelStatusBallText(textValue);
		}
	}
}
