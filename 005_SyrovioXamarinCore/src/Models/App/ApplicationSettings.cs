/*
 * An internal holder pairing a Language with a User.
 */
using Syrovio.Xamarin.Core.Shared.Models;

namespace Syrovio.Xamarin.Core.Models.App
{
    class ApplicationSettings
    {
        public Language Language { get; set; }
        public User User { get; set; }
    }
}
