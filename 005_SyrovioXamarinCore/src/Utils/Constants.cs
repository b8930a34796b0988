/*
 * Tw level bounds and step size; 2700 to 6500 in steps of 100 gives 39 values.
 */
namespace Syrovio.Xamarin.Core.Utils
{
    public static class Constants
    {
        public const int MaxTwLevel = 6500;
        public const int MinTwLevel = 2700;
        public const int TwStep = 100;

    }
}
