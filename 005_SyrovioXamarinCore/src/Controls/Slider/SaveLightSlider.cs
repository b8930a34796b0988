/*
 * Light slider whose central button shows the localized Save text and no icon, and which sets the
 * percentage text again after the base update.
 */
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.Controls.Slider
{
	public class SaveLightSlider : LightSlider
	{
		public SaveLightSlider()
		{
			SetCentralButtonText(AppResources.Save);
		}

		protected override string CentralButtonIconImageSource 
		{
			get 
			{
                // An empty source leaves the central button with no icon, so only the Save text
                // shows.
                return string.Empty;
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
