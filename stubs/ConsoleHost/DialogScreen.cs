// Stand-in for the phone's screen as the dialogs see it: the text screen (TextScreen) hands in its members when the host
// (FormsHost or MauiHost) makes it.
using System;

namespace ConsoleHost
{
    public static class DialogScreen
    {
        /// <summary>Shows a dialog; its answer is the next input line.</summary>
        public static Action<Dialog> Show { get; set; } = dialog => { };

        /// <summary>Closes a dialog that is still open.</summary>
        public static Action<Dialog> Hide { get; set; } = dialog => { };

        /// <summary>Prints a line of what the screen shows besides the page.</summary>
        public static Action<string> Note { get; set; } = text => Console.WriteLine("(" + text + ")");

        /// <summary>A loading mask is up (true) or down (false).</summary>
        public static Action<bool> Loading { get; set; } = loading => { };
    }
}
