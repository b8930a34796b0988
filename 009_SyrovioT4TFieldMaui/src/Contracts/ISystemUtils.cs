namespace Syrovio.T4TField.Maui.Contracts
{
    /// <summary>
    /// Platform specific utility functions
    /// </summary>
    public interface ISystemUtils
    {
        /// <summary>
        /// Prevent device from sleep? Keep screen always on!
        /// </summary>
        /// <param name="shouldPrevent">True or false</param>
        void PreventDeviceSleep(bool shouldPrevent);
    }
}
