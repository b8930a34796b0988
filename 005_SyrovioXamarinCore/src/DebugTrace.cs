/*
 * Trace sink for MvvmCross that discards every message, whatever its level or tag.
 */
using System;
using MvvmCross.Platform.Platform;

namespace Syrovio.Xamarin.Core
{
    public class DebugTrace : IMvxTrace
    {
        /// <summary>
        /// The message delegate is never invoked, so any work it would do to build the text is
        /// skipped.
        /// </summary>
        public void Trace(MvxTraceLevel level, string tag, Func<string> message)
        {
            //This is not supported.
        }

        public void Trace(MvxTraceLevel level, string tag, string message)
        {
            //This is not supported.
        }

        public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            try
            {
                //This is not supported.
            }
            catch (FormatException)
            {
                Trace(MvxTraceLevel.Error, tag, "Exception during trace of {0} {1}", level, message);
            }
        }
    }
}
