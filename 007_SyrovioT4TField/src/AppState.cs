namespace Syrovio.T4TField
{
    /// <summary>
    /// The different states of the application
    /// </summary>
    public enum AppState
    {
        /// <summary>
        /// The App getting reactivated
        /// </summary>
        Resumed,

        /// <summary>
        /// THe App getting inactive. So greying out
        /// </summary>
        Suspended,
    }
}
