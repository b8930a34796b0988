/*
 * Builds each entry as one text and hands it to Trace.WriteLine. The text holds the local time to
 * the millisecond, the level, an optional bracketed tag and the message. When there is an
 * exception, its text follows on a new line.
 */
using System;
using System.Diagnostics;

namespace Syrovio.TFTBackend
{
    /// <summary>
    /// The backend's log. Every entry goes, with time and level, to the System.Diagnostics trace listeners, so a host
    /// decides where the log ends up by adding a listener.
    /// </summary>
    public static class Logger
    {
        public static void Trace(string message, params object[] args)
        {
            Write("TRACE", null, Format(message, args), null);
        }

        public static void Error(string message)
        {
            Write("ERROR", null, message, null);
        }

        public static void Error(string message, Exception exception)
        {
            Write("ERROR", null, message, exception);
        }

        public static void Exception(string message, Exception exception)
        {
            Write("EXCEPTION", null, message, exception);
        }

        public static void TaggedTrace(string tag, string message, params object[] args)
        {
            Write("TRACE", tag, Format(message, args), null);
        }

        public static void TaggedError(string tag, string message, Exception exception = null)
        {
            Write("ERROR", tag, message, exception);
        }

        /// <summary>
        /// Unlike TaggedError, the message comes before the tag. Any details are appended after the
        /// message, separated by spaces.
        /// </summary>
        public static void TaggedException(string message, string tag, Exception exception, params string[] details)
        {
            Write("EXCEPTION", tag, details.Length == 0 ? message : message + " " + string.Join(" ", details), exception);
        }

        private static string Format(string message, object[] args)
        {
            // With null or no arguments, string.Format is skipped, so a message containing literal
            // braces is logged as written.
            if (args == null || args.Length == 0)
                return message;
            try
            {
                // Example: "{0} of {1}" with 3 and 5 gives "3 of 5".
                return string.Format(message, args);
            }
            catch (FormatException)
            {
                // Braces that don't match the arguments, such as "{2}" with one argument, fall
                // back to the message followed by the arguments joined with spaces.
                return message + " " + string.Join(" ", args);
            }
        }

        private static void Write(string level, string tag, string message, Exception exception)
        {
            // Example: level TRACE, tag NFC and message ok at 14:03:07.250 give "14:03:07.250
            // TRACE [NFC] ok". With no tag the brackets are left out.
            var line = $"{DateTime.Now:HH:mm:ss.fff} {level}" + (string.IsNullOrEmpty(tag) ? "" : " [" + tag + "]") + " " + message;
            // Exception.ToString is used, so the type, message and stack trace all go into the
            // entry.
            if (exception != null)
                line += Environment.NewLine + exception;
            System.Diagnostics.Trace.WriteLine(line);
        }
    }
}
