using System;
using MvvmCross;
using Plugin.Settings;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Services;

// The core resolves its services from one container for the whole process, as the app does: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Syrovio.Bt.Core.Tests.BleParameters
{
    /// <summary>
    /// The parameter handler of a demo controller, with the services the BLE stack resolves (command queue, logger)
    /// registered as the app registers them where the other tests have not.
    /// </summary>
    internal static class DemoControllerConnection
    {
        private static readonly object Lock = new object();

        public static (ControllerMock Device, PcsParameterHandler Handler) Open()
        {
            TestServices.Register();
            lock (Lock)
            {
                if (!Mvx.IoCProvider.CanResolve<IBleCommandQueue>())
                {
                    Mvx.IoCProvider.RegisterSingleton<IBleCommandQueue>(new BleCommandQueue(shouldInvokeOnMainThread: false));
                    Logger.Init(() => new SilentLogger(), "tests");
                }
                if (!Mvx.IoCProvider.CanResolve<IAppConfigurationService>())
                {
                    Mvx.IoCProvider.RegisterSingleton<IAppConfigurationService>(new AppConfigurationService(
                        new AppConfigurationLoaderService(), new ControllersFeaturesLoaderService(), new UserService(CrossSettings.Current)));
                }
            }

            var device = new DaliEcoRtcBtControllerMock(ControllerMock.ControllerInfoStates.IsFactoryNew, "Demo");
            device.InitializePropertiesDictionary();
            return (device, new PcsParameterHandler(device));
        }

        private sealed class SilentLogger : ILogger
        {
            public string AppTag { get; set; }
            public void TaggedDebug(string tag, string message) { }
            public void TaggedInfo(string tag, string message) { }
            public void TaggedWarning(string tag, string message) { }
            public void TaggedError(string tag, string message) { }
            public void TaggedException(string tag, string message, Exception exception) { }
            public void Debug(string message) { }
            public void Info(string message) { }
            public void Warning(string message) { }
            public void Error(string message) { }
            public void Exception(string message, Exception exception) { }
        }
    }
}
