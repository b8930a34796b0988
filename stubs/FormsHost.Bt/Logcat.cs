// Stand-in for Android's system log (logcat), where 001/003 DebugLogger and MvvmCross' Android log write: lines go to
// the file logcat.txt in the app's data folder (Host.DataFolder), so the screen stays readable.
using System;
using System.IO;

namespace FormsHost.Bt
{
    public static class Logcat
    {
        private static readonly object Lock = new object();

        public static string FilePath => Path.Combine(Host.DataFolder ?? Path.GetTempPath(), "logcat.txt");

        public static void Write(string level, string tag, string message)
        {
            lock (Lock)
            {
                File.AppendAllText(FilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {tag}: {message}{Environment.NewLine}");
            }
        }
    }
}
