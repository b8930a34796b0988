/*
 * Adapts ILog onto the static Logger, sending Info to trace level and Error to error level, with
 * GetLogger returning one shared instance.
 */
namespace Syrovio.TFTBackend.log4net
{
    public class LogManager : ILog
    {
        private static ILog _logger = new LogManager();

        public void Info(object message)
        {
            Logger.Trace(message.ToString());
        }

        public void Error(object message)
        {
            Logger.Error(message.ToString());
        }

        public static ILog GetLogger()
        {
            return _logger;
        }
    }
}
