/*
 * A minimal logger with Info and Error, each taking any object.
 */
namespace Syrovio.TFTBackend.log4net
{
    public interface ILog
    {
        void Info(object message);
        void Error(object message);
    }
}
