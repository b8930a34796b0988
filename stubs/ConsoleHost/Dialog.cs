// Stand-in for the phone's dialog windows (alerts, action sheets, prompts): a dialog shown on the text screen, whose
// answer is the next input line: `N` picks option N, `N text` picks it with a text, `back` picks the cancel option.
using System;
using System.Collections.Generic;
using System.Text;

namespace ConsoleHost
{
    public sealed class Dialog
    {
        /// <param name="answer">Gets the index of the option picked (0-based; -1 for back without a cancel option) and the text typed after it, or null.</param>
        public Dialog(string title, string message, IList<string> options, int cancel, bool takesText, Action<int, string> answer)
        {
            this.Title = title;
            this.Message = message;
            this.Options = options;
            this.Cancel = cancel;
            this.TakesText = takesText;
            this.Answer = answer;
        }

        public string Title { get; }

        public string Message { get; }

        public IList<string> Options { get; }

        /// <summary>The option that `back` picks, or -1.</summary>
        public int Cancel { get; }

        /// <summary>Whether the first option takes a text (`1 text`).</summary>
        public bool TakesText { get; }

        public Action<int, string> Answer { get; }

        public override string ToString()
        {
            var text = new StringBuilder("+++ " + (this.Title ?? string.Empty) + " +++\n");
            if (!string.IsNullOrEmpty(this.Message))
                text.Append(this.Message).Append('\n');
            for (var i = 0; i < this.Options.Count; i++)
                text.Append($"[{i + 1}] {this.Options[i]}{(i == 0 && this.TakesText ? " (type: 1 your text)" : string.Empty)}\n");
            return text.ToString();
        }
    }
}
