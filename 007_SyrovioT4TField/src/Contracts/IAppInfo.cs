namespace Syrovio.T4TField.Contracts
{
    /// <summary>
    /// This interface provides the application version and name.
    /// </summary>
    public interface IAppInfo
    {
        /// <summary>
        /// Gets the version string.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        string ApplicationName { get; }
    }
}
