// Stand-in for what the phone draws of a page, the part that knows no UI framework: the page written as text, every
// tappable thing numbered, and for each number what a tap on the phone would do. The hosts' PageText (Shared/PageText.cs)
// walks the page's controls and writes them through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ConsoleHost
{
    public abstract class TextPage
    {
        private readonly StringBuilder _text = new StringBuilder();

        /// <summary>What tapping item N does (index N - 1); the argument is the text typed after N, or null.</summary>
        public List<Action<string>> Taps { get; } = new List<Action<string>>();

        public override string ToString() => this._text.ToString();

        protected void Line(string text) => this._text.Append(text).Append('\n');

        protected void Tap(string text, Action<string> tap)
        {
            this.Taps.Add(tap);
            this.Line($"[{this.Taps.Count}] {text}");
        }

        protected static string Off(bool enabled) => enabled ? string.Empty : " (disabled)";

        /// <summary>A field that takes a text: `N text` sets it; `N` alone asks for the text.</summary>
        protected void Typed(string text, bool enabled, string hint, Action<string> set)
        {
            this.Tap(text + Off(enabled), value =>
            {
                if (!enabled)
                    return;
                if (value != null)
                    set(value);
                else
                    DialogScreen.Show(new Dialog(text, "Type " + hint, new[] { "OK", "Cancel" }, 1, true, (index, typed) =>
                    {
                        if (index == 0)
                            set(typed ?? string.Empty);
                    }));
            });
        }

        /// <summary>The index of the item named <paramref name="value"/>, or numbered so (from 1); else -1.</summary>
        protected static int Pick(IList<string> items, string value)
        {
            var index = items.IndexOf(items.FirstOrDefault(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase)));
            if (index < 0 && int.TryParse(value, out var number) && number >= 1 && number <= items.Count)
                index = number - 1;
            return index;
        }

        protected static string Join(params string[] texts) => string.Join(" | ", texts.Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim()));
    }
}
