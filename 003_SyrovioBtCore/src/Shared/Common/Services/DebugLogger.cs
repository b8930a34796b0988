using System;
using Android.Util;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Shared.Common.Services
{
    public class DebugLogger : ILogger
    {
        public string AppTag { get; set; } = "SYROVIO";

        public void TaggedDebug(string tag, string message)
        {
            // Level	Method               Description
            // ERROR	Log.e(String, String) When something serious goes wrong
            // WARN	    Log.w(String, String) When unexpected behaviour happens and you still manage to recover.
            // INFO	    Log.i(String, String) Slightly less serious stuff, but still important - Not to be used Runtime.
            // DEBUG	Log.d(String, String) Developer debugging messages - To be used only on Development.
            // VERBOSE  Log.v(String, String) Junk you don't want to see most of the time - Not to be used Runtime or on Development.
            Log.Debug(tag, message);
        }

        public void TaggedInfo(string tag, string message)
        {
            Log.Info(tag, message);
            System.Diagnostics.Trace.WriteLine("[" + tag + "]: " + "<INFO> :" + message);
        }

        public void TaggedWarning(string tag, string message)
        {
            Log.Warn(tag, message);
            System.Diagnostics.Trace.WriteLine("[" + tag + "]: " + "<WARNING> :" + message);
        }

        public void TaggedError(string tag, string message)
        {
            Log.Error(tag, message);
            System.Diagnostics.Trace.WriteLine("[" + tag + "]: " + "<ERROR> :" + message);
        }

        public void TaggedException(string tag, string message, Exception exception)
        {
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
    }
}
