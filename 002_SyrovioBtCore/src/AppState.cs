/*
 * Two-value enum naming whether the app is resumed or suspended.
 */
namespace Syrovio.Bt.Core
{
    public enum AppState
    {
        /// <summary>
        /// Being first, this is zero, so default(AppState) yields it.
        /// </summary>
        Resumed,
        Suspended
    }
}
