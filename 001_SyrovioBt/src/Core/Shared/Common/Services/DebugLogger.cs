/*
 * Writes messages to the Android log at the matching level. Each untagged method forwards to its
 * tagged counterpart with AppTag, which starts as a fixed tag and can be reassigned.
 */
using Android.Util;
using System;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Shared.Common.Services
{
    public class DebugLogger : ILogger
    {
        public void TaggedDebug(string tag, string message)
        {
            Log.Debug(tag, message);
        }

        public void TaggedInfo(string tag, string message)
        {
            Log.Info(tag, message);
        }

        public void TaggedWarning(string tag, string message)
        {
            Log.Warn(tag, message);
        }

        public void TaggedError(string tag, string message)
        {
            Log.Error(tag, message);
        }

        public void TaggedException(string tag, string message, Exception exception)
        {
            // Exceptions are logged at error level, and only the innermost exception from
            // GetBaseException is described, so the messages of outer wrapping exceptions are
            // dropped.
            TaggedError(tag, $"Message: {message}, Exception : {exception.GetBaseException()}");
        }

        public void Debug(string message)
        {
            TaggedDebug(AppTag, message);
        }

        public void Info(string message)
        {
            TaggedInfo(AppTag, message);
        }

        public void Warning(string message)
        {
            TaggedWarning(AppTag, message);
        }

        public void Error(string message)
        {
            TaggedError(AppTag, message);
        }

        public void Exception(string message, Exception exception)
        {
            TaggedException(AppTag, message, exception);
        }

        /// <summary>
        /// AppTag is read on every untagged call, so changing it affects only later messages.
        /// </summary>
        public string AppTag { get; set; } = "SYROVIO";
    }
}
