/*
 * Extension methods that turn seconds into milliseconds by multiplying by 1000, so 3 becomes 3000.
 */
namespace Syrovio.Bt.Core.Utils
{
    public static class MeasureConverter
    {
        public static int TimeInMs(this int TimeInSecond)
        {
            return TimeInSecond * 1000;
        }

        public static int TimeInMs(this byte TimeInSecond)
        {
            return TimeInSecond * 1000;
        }
    }
}
