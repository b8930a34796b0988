namespace Syrovio.TFTBackend.log4net
{
    /// <summary>
    /// LogManager calss
    /// </summary>
    public class LogManager : ILog
    {
        /// <summary>
        /// Used to log information level messages.
        /// </summary>
        /// <param name="message">message for logging</param>
        public void Info(object message)
        {
            Logger.Trace(message.ToString());
        }

        /// <summary>
        /// Used to log an error.
        /// </summary>
        /// <param name="message">message for logging</param>
        public void Error(object message)
        {
            Logger.Error(message.ToString());
        }

        private static ILog _logger = new LogManager();

        /// <summary>
        /// Gets the current logger.
        /// </summary>
        /// <returns>Macrolevel logger</returns>
        public static ILog GetLogger()
        {
            return _logger;
        }
    }
}
