/*
 * Round slider that shows its value as a percentage, written to the central label and the level
 * ball after each ball move.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Common.Controls.Slider
{
	public class LightSlider : RoundSliderBase
	{
		protected override string ControlBackgroundImageSource => "sliderBk.png";

		protected override void OnBallPositionChanged()
		{
			base.OnBallPositionChanged();

			var newText = $"{Value} %";

			SetSliderCentralText(newText);
			SetLevelStatusBallText(newText);
		}
	}
}
