// Stand-in for MvvmCross (Logging/IMvxLog): the log the code writes to; MvxLog writes to standard error.
using System;

namespace MvvmCross.Logging
{
    /// <summary>
    /// In this stub Trace, Debug and Error are interface members; in MvvmCross they are extension
    /// methods over the log's Log call.
    /// </summary>
    public interface IMvxLog
    {
        void Trace(string message);
        void Debug(string message);
        void Error(string message);
    }

    public class MvxLog : IMvxLog
    {
        private readonly string _name;

        public MvxLog(string name = null)
        {
            _name = name;
        }

        public void Trace(string message) => Write("TRACE", message);

        public void Debug(string message) => Write("DEBUG", message);

        public void Error(string message) => Write("ERROR", message);

        private void Write(string level, string message)
        {
            Console.Error.WriteLine(_name == null ? $"[{level}] {message}" : $"[{level}] {_name}: {message}");
        }
    }
}
