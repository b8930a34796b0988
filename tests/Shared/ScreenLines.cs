using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;

namespace Syrovio.Tests
{
    /// <summary>The program's standard input: the lines typed, one at a time; the end once no more are typed.</summary>
    internal sealed class ScreenInput : TextReader
    {
        private readonly BlockingCollection<string> _lines;

        public ScreenInput(BlockingCollection<string> lines) => _lines = lines;

        public override string ReadLine() => _lines.TryTake(out var line, Timeout.Infinite) ? line : null;
    }

    /// <summary>The program's standard output, kept for the tests to read while the program writes.</summary>
    internal sealed class ScreenOutput : TextWriter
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
