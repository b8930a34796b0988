/*
 * Logging at debug, info, warning and error levels, plus exceptions with a message. Each level
 * exists both untagged and with an explicit tag. AppTag holds an app-wide tag that can be changed
 * at runtime.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Syrovio.Xamarin.Core.Common.Contracts
{
    public interface ILogger
    {
        string AppTag { get; set; }

        void TaggedDebug(string tag, string message);

        void TaggedInfo(string tag, string message);

        void TaggedWarning(string tag, string message);

        void TaggedError(string tag, string message);

        void TaggedException(string tag, string message, Exception exception);

        void Debug(string message);

        void Info(string message);

        void Warning(string message);

        void Error(string message);

        void Exception(string message, Exception exception);
    }
}
