namespace Syrovio.T4TField.Maui.Contracts
{
    /// <summary>
    /// Interface for Android utility functions
    /// </summary>
    public interface IAndroidUtils
    {
        /// <summary>
        /// Close app!
        /// </summary>
        void CloseApp();
    }
}
