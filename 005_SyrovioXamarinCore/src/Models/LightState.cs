/*
 * Light commands fixed at values 0 to 3: off, on, toggle, and regulation activation.
 */
namespace Syrovio.Xamarin.Core.Models
{
    public enum LightState
    {
        Off = 0,
        On  = 1,
        Toggle = 2,
        ActivateLightRegulation = 3
    }
}
