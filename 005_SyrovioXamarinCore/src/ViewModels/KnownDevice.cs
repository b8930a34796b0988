/*
 * Declares an empty class whose only member is a parameterless constructor with no body.
 */
namespace Syrovio.Xamarin.Core.ViewModels
{
    public class KnownDevice
    {
        public KnownDevice()
        {

        }
    }
}
