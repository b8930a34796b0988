/*
 * Internal holder that pairs a Language value with a User value.
 */
namespace Syrovio.Bt.Core.Models.App
{
    internal class ApplicationSettings
    {
        public Language Language { get; set; }
        public User User { get; set; }
    }
}
