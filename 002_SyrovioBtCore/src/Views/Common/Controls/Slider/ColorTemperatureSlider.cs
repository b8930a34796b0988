/*
 * Round slider that shows its value as kelvin text, written both to the central label and to the
 * level ball after each ball move.
 */
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Common.Controls.Slider
{
	public class ColorTemperatureSlider : RoundSliderBase
	{
		protected override string ControlBackgroundImageSource => "temperaturelevelslider.png";

		protected override int StartingRotationAngle { get; } = 16;

		protected override void OnBallPositionChanged()
		{
			base.OnBallPositionChanged();

			// Shows up to three decimals, so 2700.5 reads "2700.5 K".
			var newText = $"{Value:#.###} K";

			SetSliderCentralText(newText);
			SetLevelStatusBallText(newText);
		}
	}
}
