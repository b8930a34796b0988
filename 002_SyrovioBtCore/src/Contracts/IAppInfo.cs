/*
 * Reports the app's type, version string and application name.
 */
using System;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IAppInfo
    {
        AppType AppType { get; }
        string Version { get; }
        string ApplicationName { get; }
    }
}
