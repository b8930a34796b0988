/*
 * Writes log messages to Android's Log under a caller-given tag, or under AppTag for the untagged
 * overloads, which forward to their tagged counterparts. Info, warning and error messages are also
 * written to Trace with the tag and a level marker, while debug messages go only to Android's Log.
 */
using Android.Util;
using Syrovio.Xamarin.Core.Common.Contracts;
using System;
using System.Diagnostics;

namespace Syrovio.Xamarin.Core.Shared.Common.Services
{
    public class DebugLogger : ILogger
    {
        #region ILogger interface implementation
        /// <summary>
        /// Settable default tag used by Debug, Info, Warning, Error and Exception.
        /// </summary>
        public string AppTag { get; set; } = "SYROVIO";
        #endregion

        #region Public facing methods

        public void TaggedDebug(string tag, string message)
        {
            Log.Debug(tag, message);
        }

        public void TaggedInfo(string tag, string message)
        {
            Log.Info(tag, message);
            // For tag "APP" and message "ready" this writes "[APP]: <INFO> :ready".
            Trace.WriteLine(string.Format("[{0}]: <INFO> :{1}", tag, message));
        }

        public void TaggedWarning(string tag, string message)
        {
            Log.Warn(tag, message);
            Trace.WriteLine(string.Format("[{0}]: <WARNING> :{1}", tag, message));
        }

        public void TaggedError(string tag, string message)
        {
            Log.Error(tag, message);
            Trace.WriteLine(string.Format("[{0}]: <ERROR> :{1}", tag, message));
        }

        public void TaggedException(string tag, string message, Exception exception)
        {
            // Logged as an error that shows the innermost exception from GetBaseException rather
            // than the outer wrapper.
            TaggedError(tag, string.Format("Message: {0}, Exception : {1}", message, exception.GetBaseException()));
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

        #endregion
        
    }
}
