// Stand-in for the phone's screen, the part alike on Xamarin.Forms (compiled into FormsHost) and MAUI (compiled into
// MauiHost): the text screen (ConsoleHost's TextScreen) that shows the dialogs and reads the input, and the current page
// written for it, with Disappearing and Appearing raised as the pages shown change. Each host's own Screen.cs opens the
// app and holds the back button.
using ConsoleHost;
using System;
using System.Collections.Generic;
using System.Linq;

#if FORMSHOST
namespace FormsHost
#else
namespace MauiHost
#endif
{
    public static partial class Screen
    {
        private static List<Page> _shown = new List<Page>();

        /// <summary>The text screen, whose loop is the main thread's; made by Host.Init.</summary>
        internal static TextScreen Input { get; set; }

        /// <summary>Shows a dialog over the page; the next input line answers it. Callable from any thread.</summary>
        public static void Show(Dialog dialog) => Input.Show(dialog);

        /// <summary>Takes a dialog off the screen unanswered (it was closed by code). Callable from any thread.</summary>
        public static void Hide(Dialog dialog) => Input.Hide(dialog);

        /// <summary>Prints a one-line message (a toast, a note from a stand-in).</summary>
        public static void Note(string text) => TextScreen.Note(text);

        /// <summary>Ends <see cref="Run"/> once the action running now is done.</summary>
        public static void Quit() => Input?.Quit();

        /// <summary>Sends appearing to a page that came up and writes the page; null if a page came up, whose appearing may have started new work.</summary>
        private static PageText Update(Func<PageText> write)
        {
            var text = write();
            if (Appear(text.Shown))
            {
                // what appearing started may post on the loop only later (after a delay): the screen settles first
                Input.Loop.Touch();
                return null;
            }
            return text;
        }

        /// <summary>Raises Disappearing and Appearing as the renderers (handlers) do when the pages shown change; false if none did.</summary>
        private static bool Appear(List<Page> shown)
        {
            if (shown.SequenceEqual(_shown))
                return false;
            var old = _shown;
            _shown = shown;
            foreach (var page in Enumerable.Reverse(old).Where(p => !shown.Contains(p)))
                page.SendDisappearing();
            foreach (var page in shown.Where(p => !old.Contains(p)))
            {
                // A page on the screen is platform-enabled: its alerts, held back until then, are sent.
                ((IVisualElementController)page).IsPlatformEnabled = true;
                page.SendAppearing();
            }
            return true;
        }
    }
}
