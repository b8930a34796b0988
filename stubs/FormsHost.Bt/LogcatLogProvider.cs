// Stand-in for MvvmCross' Android log provider: the MvvmCross logs (IMvxLog) write to the log file (Logcat).
using MvvmCross.Logging;

namespace FormsHost.Bt
{
    public class LogcatLogProvider : IMvxLogProvider
    {
        public IMvxLog GetLogFor<T>() => GetLogFor(typeof(T).Name);

        public IMvxLog GetLogFor(string name) => new Log(name);

        private sealed class Log : IMvxLog
        {
            private readonly string _tag;

            public Log(string tag)
            {
                _tag = tag;
            }

            public void Trace(string message) => Logcat.Write("V", _tag, message);

            public void Debug(string message) => Logcat.Write("D", _tag, message);

            public void Error(string message) => Logcat.Write("E", _tag, message);
        }
    }
}
