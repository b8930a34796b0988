/*
 * Registers the core's shared services in the MvvmCross container once per process, under a lock,
 * for every test class whose constructor calls Register. Each service is added only when the
 * container cannot already resolve it, so an earlier registration of the same type is kept. The
 * logger is set to one that discards every message.
 */
using System;
using MvvmCross;
using Plugin.Settings;
using Prism.Events;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Services;

namespace Syrovio.Bt.Core.Tests
{
    /// <summary>
    /// The services the core's classes resolve (event aggregator, command queue, app configuration, logger),
    /// registered as the app's start does.
    /// </summary>
    internal static class TestServices
    {
        /// <summary>
        /// Guards _registered across test classes that xUnit may run in parallel.
        /// </summary>
        private static readonly object Lock = new object();
        private static bool _registered;

        public static void Register()
        {
            lock (Lock)
            {
                // After one complete run, later calls return at once; a throw before the flag is
                // set leaves it false, so the next call tries again.
                if (_registered)
                {
                    return;
                }
                RegisterUnlessThere<IEventAggregator>(() => new EventAggregator());
                // The queue is built with shouldInvokeOnMainThread false.
                RegisterUnlessThere<IBleCommandQueue>(() => new BleCommandQueue(shouldInvokeOnMainThread: false));
                RegisterUnlessThere<IAppConfigurationService>(() => new AppConfigurationService(
                    new AppConfigurationLoaderService(), new ControllersFeaturesLoaderService(), new UserService(CrossSettings.Current)));
                // Every log call then goes to SilentLogger, whose methods do nothing.
                Logger.Init(() => new SilentLogger(), "tests");
                _registered = true;
            }
        }

        private static void RegisterUnlessThere<TService>(Func<TService> create) where TService : class
        {
            // create is called only when nothing is registered, so no instance is built otherwise.
            if (!Mvx.IoCProvider.TryResolve<TService>(out _))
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
