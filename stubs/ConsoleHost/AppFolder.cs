// Stand-in for the phone's private app folder, which both hosts give their app: here a folder of this machine.
using System;
using System.IO;

namespace ConsoleHost
{
    public static class AppFolder
    {
        /// <summary>The app's private data folder, made if missing: $SYROVIO_DATA, else <paramref name="name"/> under the local application data.</summary>
        public static string Create(string name)
        {
            var folder = Environment.GetEnvironmentVariable("SYROVIO_DATA");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
