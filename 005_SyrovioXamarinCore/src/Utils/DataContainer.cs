/*
 * Static holder for one process-wide connection message string.
 */
namespace Syrovio.Xamarin.Core.Utils
{
   public static class DataContainer
    {
        public static string OnConnectionMessage { get; set; }
    }
}
