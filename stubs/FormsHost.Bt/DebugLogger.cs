// Stand-in for 001/003 Shared/Common/Services/DebugLogger (ILogger over Android.Util.Log): the same tagged levels,
// written to the log file (Logcat).
using System;
using Syrovio.Bt.Core.Contracts;

namespace FormsHost.Bt
{
    public class DebugLogger : ILogger
    {
        public string AppTag { get; set; } = "SYROVIO";

        public void TaggedDebug(string tag, string message) => Logcat.Write("D", tag, message);

        public void TaggedInfo(string tag, string message) => Logcat.Write("I", tag, message);

        public void TaggedWarning(string tag, string message) => Logcat.Write("W", tag, message);

        public void TaggedError(string tag, string message) => Logcat.Write("E", tag, message);

        public void TaggedException(string tag, string message, Exception exception)
        {
            TaggedError(tag, $"Message: {message}, Exception : {exception.GetBaseException()}");
        }

        public void Debug(string message) => TaggedDebug(AppTag, message);

        public void Info(string message) => TaggedInfo(AppTag, message);

        public void Warning(string message) => TaggedWarning(AppTag, message);

        public void Error(string message) => TaggedError(AppTag, message);

        public void Exception(string message, Exception exception) => TaggedException(AppTag, message, exception);
    }
}
