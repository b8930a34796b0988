using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace Syrovio.Tests
{
    /// <summary>
    /// A program's Main run on its own thread over this process' console: the lines typed are its standard input, one
    /// at a time, and what it writes to standard output is kept for the tests to read while it runs.
    /// </summary>
    internal sealed class ConsoleProgram
    {
        private readonly BlockingCollection<string> _input = new BlockingCollection<string>();
        private readonly Output _output = new Output();
        private readonly Thread _thread;
        private int _exitCode = -1;

        public ConsoleProgram(Func<string[], int> main)
        {
            Console.SetIn(new Input(_input));
            Console.SetOut(_output);
            _thread = new Thread(() => _exitCode = main(Array.Empty<string>())) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>All that the program printed so far.</summary>
        public string Text => _output.Text;

        public bool HasEnded => _input.IsAddingCompleted;

        public void Type(string line) => _input.Add(line);

        /// <summary>Ends the program (`quit`, then the end of its input) and returns its exit code.</summary>
        public int Quit()
        {
            _input.Add("quit");
            _input.CompleteAdding();
            Assert.True(_thread.Join(TimeSpan.FromSeconds(30)), "the program did not end:\n" + Text);
            return _exitCode;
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
        }
    }
}
