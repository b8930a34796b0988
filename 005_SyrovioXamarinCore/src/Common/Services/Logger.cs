/*
 * Gives static access to one ILogger, built lazily by the factory passed to Init, and sets the
 * stored app tag on it at every access. Init must run before Current is first read; otherwise the
 * factory is null and that first read throws.
 */
using System;
using Syrovio.Xamarin.Core.Common.Contracts;

namespace Syrovio.Xamarin.Core.Common.Services
{
    public static class Logger
    {
        #region -- private members --

        static string _appTag;
        /// <summary>
        /// With PublicationOnly, a factory exception is not cached, so the next access tries again.
        /// Concurrent first reads may each run the factory, but only one result is kept.
        /// </summary>
        private static readonly Lazy<ILogger> _logger = new Lazy<ILogger>(() =>
        {
            return _initFunc();
        }, System.Threading.LazyThreadSafetyMode.PublicationOnly);

        #endregion

        #region -- public members --

        private static Func<ILogger> _initFunc;

        public static void Init(Func<ILogger> initFunc, string tag)
        {
            _initFunc = initFunc;
            _appTag = tag;
        }

        public static ILogger Current
        {
            get
            {
                var logger = _logger.Value;
                // The tag is set on every read, so calling Init again with a new tag also changes
                // the logger that already exists.
                logger.AppTag = _appTag;
                return logger;
            }
        }

        public static void LogTime(string message, long milliseconds)
        {
            // For example, LogTime("Load", 42) logs "Load executed in 42 ms" under the TIMER tag.
            Current.TaggedDebug("TIMER", $"{message} executed in {milliseconds} ms");
        }
        #endregion
    }
}
