namespace Syrovio.TFTBackend.PersistenceService
{
    /// <summary>
    /// Compares the selectors stored in the catalogue ("GTIN-FW-HW").
    /// </summary>
    public static class SelectorExtensions
    {
        public static bool MatchGtin(this string selector, string otherSelector)
        {
            return selector != null && otherSelector != null && selector.Split('-')[0] == otherSelector.Split('-')[0];
        }
    }
}
