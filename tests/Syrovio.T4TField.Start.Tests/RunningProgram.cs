using System;
using System.IO;
using System.Threading;
using Syrovio.Tests;
using Xunit;

namespace Syrovio.T4TField.Start.Tests
{
    /// <summary>
    /// The program, started once for all tests as `dotnet run` starts it on a fresh phone (Program.Main runs once a
    /// process), brought to the home page: the liability warning confirmed, the online services declined.
    /// </summary>
    public sealed class RunningProgram : IDisposable
    {
        private readonly ConsoleProgram _program;

        public RunningProgram()
        {
            Folder = Path.Combine(Path.GetTempPath(), "t4t-start-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SYROVIO_DATA", Folder);
            Environment.SetEnvironmentVariable("SYROVIO_DATA_DIR", Path.Combine(Folder, "db"));
            Environment.SetEnvironmentVariable("SYROVIO_SETTINGS_DIR", Folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder); // the local application data (a report unpacked)
            _program = new ConsoleProgram(Maui.Program.Main);
            Type("2", "[3] button: No");
            AtStart = Type("3", "Luminaire Information");
        }

        public string Folder { get; }

        /// <summary>What the screen printed until the home page was shown.</summary>
        public string AtStart { get; }

        /// <summary>Types a line, then waits until the screen shows <paramref name="shown"/>; returns all it printed.</summary>
        public string Type(string line, string shown)
        {
            var from = _program.Text.Length;
            _program.Type(line);
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (!_program.Text.Substring(from).Contains(shown) && DateTime.UtcNow < deadline)
                Thread.Sleep(100);
            Thread.Sleep(300);
            var text = _program.Text;
            Assert.True(text.Substring(from).Contains(shown), text);
            return text;
        }

        public void Dispose()
        {
            Assert.Equal(0, _program.Quit());
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition(Name)]
    public class ProgramCollection : ICollectionFixture<RunningProgram>
    {
        public const string Name = "the program";
    }
}
