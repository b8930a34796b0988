using System;
using MvvmCross;
using Plugin.Settings;
using Prism.Events;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Services;

namespace Syrovio.Bt.Core.Tests.BleParameters
{
    /// <summary>
    /// The parameter handler of a demo controller, with the services the BLE stack resolves (event aggregator,
    /// command queue, logger) registered as the app registers them.
    /// </summary>
    internal static class DemoControllerConnection
    {
        private static readonly object Lock = new object();
        private static bool _registered;

        public static (ControllerMock Device, PcsParameterHandler Handler) Open()
        {
            lock (Lock)
            {
                if (!_registered)
                {
                    RegisterUnlessThere<IEventAggregator>(() => new EventAggregator());
                    RegisterUnlessThere<IBleCommandQueue>(() => new BleCommandQueue(shouldInvokeOnMainThread: false));
                    RegisterUnlessThere<IAppConfigurationService>(() => new AppConfigurationService(
                        new AppConfigurationLoaderService(), new ControllersFeaturesLoaderService(), new UserService(CrossSettings.Current)));
                    Logger.Init(() => new SilentLogger(), "tests");
                    _registered = true;
                }
            }

            var device = new DaliEcoRtcBtControllerMock(ControllerMock.ControllerInfoStates.IsFactoryNew, "Demo");
            device.InitializePropertiesDictionary();
            return (device, new PcsParameterHandler(device));
        }

        private static void RegisterUnlessThere<TService>(Func<TService> create) where TService : class
        {
            if (!Mvx.IoCProvider.CanResolve<TService>())
            {
                Mvx.IoCProvider.RegisterSingleton(create());
            }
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
