/*
 * Color temperature slider whose central button shows the localized Save text and no icon image.
 */
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Views.Common.Controls.Slider
{
	public class SaveColorTemperatureSlider : ColorTemperatureSlider
	{
		protected override string CentralButtonIconImageSource => string.Empty;

		public SaveColorTemperatureSlider()
		{
			SetCentralButtonText(AppResources.Save);
		}
	}
}
