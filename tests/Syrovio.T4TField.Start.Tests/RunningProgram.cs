using System;
using System.Collections.Concurrent;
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
        private readonly BlockingCollection<string> _input = new BlockingCollection<string>();
        private readonly ScreenOutput _output = new ScreenOutput();
        private readonly Thread _program;
        private int _exitCode = -1;

        public RunningProgram()
        {
            Folder = Path.Combine(Path.GetTempPath(), "t4t-start-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SYROVIO_DATA", Folder);
            Environment.SetEnvironmentVariable("SYROVIO_DATA_DIR", Path.Combine(Folder, "db"));
            Environment.SetEnvironmentVariable("SYROVIO_SETTINGS_DIR", Folder);
            Console.SetIn(new ScreenInput(_input));
            Console.SetOut(_output);
            _program = new Thread(() => _exitCode = Maui.Program.Main(Array.Empty<string>())) { IsBackground = true };
            _program.Start();
            Type("2", "[3] button: No");
            AtStart = Type("3", "Luminaire Information");
        }

        public string Folder { get; }

        /// <summary>What the screen printed until the home page was shown.</summary>
        public string AtStart { get; }

        /// <summary>Types a line, then waits until the screen shows <paramref name="shown"/>; returns all it printed.</summary>
        public string Type(string line, string shown)
        {
            var from = _output.Text.Length;
            _input.Add(line);
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (!_output.Text.Substring(from).Contains(shown) && DateTime.UtcNow < deadline)
                Thread.Sleep(100);
            Thread.Sleep(300);
            var text = _output.Text;
            Assert.True(text.Substring(from).Contains(shown), text);
            return text;
        }

        public void Dispose()
        {
            _input.Add("quit");
            _input.CompleteAdding();
            Assert.True(_program.Join(TimeSpan.FromSeconds(30)), _output.Text);
            Assert.Equal(0, _exitCode);
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition(Name)]
    public class ProgramCollection : ICollectionFixture<RunningProgram>
    {
        public const string Name = "the program";
    }
}
