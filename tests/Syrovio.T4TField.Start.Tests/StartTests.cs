using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace Syrovio.T4TField.Start.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The program starts as `dotnet run` starts it, on a fresh phone: the liability warning first; once it is
        /// confirmed and the online services are declined, the home page shows its feature tiles.
        /// </summary>
        [Fact]
        public void StartShowsLiabilityThenOnlineServicesThenHomeWithItsFeatureTiles()
        {
            var folder = Path.Combine(Path.GetTempPath(), "t4t-start-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SYROVIO_DATA", Path.Combine(folder, "data"));
            Environment.SetEnvironmentVariable("SYROVIO_DATA_DIR", Path.Combine(folder, "db"));
            Environment.SetEnvironmentVariable("SYROVIO_SETTINGS_DIR", Path.Combine(folder, "settings"));
            var input = new BlockingCollection<string>();
            var output = new Output();
            Console.SetIn(new Input(input));
            Console.SetOut(output);
            var exitCode = -1;
            var program = new Thread(() => exitCode = Syrovio.T4TField.Maui.Program.Main(Array.Empty<string>())) { IsBackground = true };
            program.Start();
            try
            {
                Assert.StartsWith("\n=== Liability & Warning ===", output.WaitFor("[2] button: Continue"));
                input.Add("2");
                Assert.Contains("[3] button: No", output.WaitFor("=== Online Services ==="));
                input.Add("3");
                var home = output.WaitFor("Luminaire Information");
                home = home.Substring(home.LastIndexOf("=== Home ===", StringComparison.Ordinal));
                Assert.Contains("tap: File: read_ecg.png | Read", home);
                Assert.Contains("tap: File: tuning.png", home);
                Assert.Contains("tap: File: icon_clock.png | Power-on delay", home);
                Assert.Contains("tap: File: constant_lumen.png | Constant Lumen", home);
                Assert.Contains("tap: File: dimming.png", home);
                input.Add("quit");
                Assert.True(program.Join(TimeSpan.FromSeconds(30)), output.Text);
                Assert.Equal(0, exitCode);
            }
            finally
            {
                input.CompleteAdding();
                program.Join(TimeSpan.FromSeconds(30));
                Directory.Delete(folder, true);
            }
        }

        private sealed class Input : TextReader
        {
            private readonly BlockingCollection<string> _lines;

            public Input(BlockingCollection<string> lines) => _lines = lines;

            public override string ReadLine() => _lines.TryTake(out var line, Timeout.Infinite) ? line : null;
        }

        private sealed class Output : TextWriter
        {
            private readonly StringBuilder _text = new StringBuilder();

            public override Encoding Encoding => Encoding.UTF8;

            public string Text
            {
                get { lock (_text) return _text.ToString(); }
            }

            public override void Write(char value)
            {
                lock (_text) _text.Append(value);
            }

            public override void Write(string value)
            {
                lock (_text) _text.Append(value);
            }

            /// <summary>Waits until the screen shows <paramref name="text"/>; returns all that it printed.</summary>
            public string WaitFor(string text)
            {
                var deadline = DateTime.UtcNow.AddSeconds(60);
                while (!Text.Contains(text) && DateTime.UtcNow < deadline)
                    Thread.Sleep(100);
                Assert.Contains(text, Text);
                return Text;
            }
        }
    }
}
