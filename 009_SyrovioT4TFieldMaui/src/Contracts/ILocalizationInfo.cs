namespace Syrovio.T4TField.Maui.Contracts
{
    using System.Globalization;

    /// <summary>
    /// Get and set the culture information
    /// </summary>
    public interface ILocalizationInfo
    {
        /// <summary>
        /// Get the current culture information
        /// </summary>
        /// <returns>The current culture information</returns>
        CultureInfo GetCurrentCultureInfo();

        /// <summary>
        /// Set the culture information
        /// </summary>
        /// <param name="cultureInfo">The culture information</param>
        void SetCultureInfo(CultureInfo cultureInfo);
    }
}
