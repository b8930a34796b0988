/*
 * Platform contract with a single member that closes the running app.
 */
namespace Syrovio.Bt.Core.Contracts
{
    public interface IAndroidUtils
    {
        void CloseApp();
    }
}
