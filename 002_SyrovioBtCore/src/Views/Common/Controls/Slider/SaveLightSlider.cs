/*
 * Light slider whose central button shows the localized Save text with no icon; each ball move
 * writes the value plus a percent sign to both labels.
 */
using Syrovio.Bt.Core.Resources;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Common.Controls.Slider
{
	public class SaveLightSlider : LightSlider
	{
		protected override string CentralButtonIconImageSource => string.Empty;

		public SaveLightSlider()
		{
			SetCentralButtonText(AppResources.Save);
		}

		protected override void OnBallPositionChanged()
		{
			base.OnBallPositionChanged();

			var newText = $"{Value} %";

			SetSliderCentralText(newText);
			SetLevelStatusBallText(newText);
		}
	}
}
