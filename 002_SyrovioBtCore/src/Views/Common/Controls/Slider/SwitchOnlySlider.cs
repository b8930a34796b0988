/*
 * Light slider with no changes of its own, so it behaves exactly like LightSlider.
 */
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels;

namespace Syrovio.Bt.Core.Views.Common.Controls.Slider
{
	public class SwitchOnlySlider : LightSlider
	{
	}
}
