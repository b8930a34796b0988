/*
 * Light slider subclass that adds no members of its own.
 */
namespace Syrovio.Xamarin.Core.Controls.Slider
{
	public class SwitchOnlySlider : LightSlider
	{
	}
}
