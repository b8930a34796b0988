/*
 * Gives one shared logger that is built on first use by a factory registered through Init. On
 * every read the registered app tag is written onto that logger.
 */
using Syrovio.Bt.Core.Contracts;
using System;

namespace Syrovio.Bt.Core.Helpers
{
    public static class Logger
    {
        public static ILogger Current
        {
            get
            {
                // AppTag is set again on every read, so a tag changed by a later Init call applies
                // to the logger that already exists.
                var logger = _logger.Value;
                logger.AppTag = _appTag;
                return logger;
            }
        }

        private static string _appTag;
        private static Func<ILogger> _initFunc;
        /// <summary>
        /// Init must run before the first read of Current, because the factory calls _initFunc.
        /// With PublicationOnly, concurrent first reads may run the factory more than once, but
        /// only one result is kept.
        /// </summary>
        private static readonly Lazy<ILogger> _logger = 
            new Lazy<ILogger>(() => { return _initFunc(); },
            System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static void Init(Func<ILogger> initFunc, string tag)
        {
            _initFunc = initFunc;
            _appTag = tag;
        }

        /// <summary>
        /// Writes under the tag "TIMER". For example, ("Load", 42) logs "Load executed in 42 ms".
        /// </summary>
        public static void LogTime(string message, long milliseconds)
        {
            Current.TaggedDebug("TIMER", $"{message} executed in {milliseconds} ms");
        }
    }
}
