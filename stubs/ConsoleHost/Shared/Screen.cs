// Stand-in for the phone's screen and touch input: after every change it prints the current page (or the dialog over
// it) as text with its tappable things numbered, and it reads lines from standard input: `N` taps item N, `N text` types
// text into item N (or picks in it), `back` is the back button, `quit` (or the end of the input) ends the run.
using ConsoleHost;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xamarin.Forms;

namespace FormsHost
{
    public static class Screen
    {
        /// <summary>How long the main loop must be idle before the screen is printed and the next line is read.</summary>
        private const int SettleMs = 200;

        /// <summary>The longest that running animations hold back the next input line: an endless one (a blinking icon) costs this much a line.</summary>
        private const int MaxAnimationWaitMs = 1000;

        /// <summary>The longest that busy work (continuations, posted actions: the app's start) holds back the next input line.</summary>
        private const int MaxWorkWaitMs = 10000;

        /// <summary>The longest that a loading overlay, which takes no touches on the phone, holds back the next input line.</summary>
        private const int MaxLoadingWaitMs = 30000;

        private static readonly List<Dialog> Pending = new List<Dialog>();
        private static List<Action<string>> _taps = new List<Action<string>>();
        private static string _last;
        private static volatile bool _quit;
        private static List<Page> _shown = new List<Page>();

        /// <summary>
        /// Starts <paramref name="app"/> (OnStart) and runs the main loop with the screen until the input ends or reads
        /// `quit`. Call it on the thread that called <see cref="Host.Init"/>.
        /// </summary>
        public static void Run(Application app)
        {
            var loop = Host.Loop ?? throw new InvalidOperationException("Call FormsHost.Host.Init first.");
            _quit = false;
            var input = new BlockingCollection<Action>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var text = line;
                    input.Add(() => Handle(app, text));
                }
                input.Add(Quit);
            }) { IsBackground = true, Name = "screen input" };
            loop.Post(app.SendStart);
            reader.Start();

            var queues = new[] { loop.Queue, input };
            var lastInput = Environment.TickCount64;
            while (!_quit)
            {
                var now = Environment.TickCount64;
                if ((now - loop.LastWork < SettleMs && now - lastInput < MaxWorkWaitMs) || (now - loop.LastActivity < SettleMs && now - lastInput < MaxAnimationWaitMs)
                    || (IsLoading && Pending.Count == 0 && now - lastInput < MaxLoadingWaitMs))
                {
                    loop.RunOne(SettleMs / 4);
                    continue;
                }
                if (!Update(app))
                    continue;
                var fromInput = BlockingCollection<Action>.TakeFromAny(queues, out var action) == 1;
                MainLoop.Run(action);
                if (fromInput)
                {
                    loop.Touch();
                    lastInput = loop.LastWork;
                }
            }
        }

        /// <summary>A loading overlay (IUserDialogs.ShowLoading) lies over the page: input waits until it hides (a dialog over it takes its answer).</summary>
        public static volatile bool IsLoading;

        /// <summary>Shows a dialog over the page; the next input line answers it. Callable from any thread.</summary>
        public static void Show(Dialog dialog) => Host.Loop.Post(() => Pending.Add(dialog));

        /// <summary>Takes a dialog off the screen unanswered (it was closed by code). Callable from any thread.</summary>
        public static void Hide(Dialog dialog) => Host.Loop.Post(() => Pending.Remove(dialog));

        /// <summary>Prints a one-line message (a toast, a note from a stand-in).</summary>
        public static void Note(string text) => Console.WriteLine("(" + text + ")");

        /// <summary>Ends <see cref="Run"/> once the action running now is done.</summary>
        public static void Quit()
        {
            _quit = true;
            Host.Loop?.Post(() => { }, activity: false);
        }

        /// <summary>Sends appearing to a page that came up, prints the screen if it changed; false if that started new work.</summary>
        private static bool Update(Application app)
        {
            var text = PageText.Of(app);
            if (Appear(text.Shown))
            {
                if (Host.Loop.Queue.Count > 0)
                    return false;
                text = PageText.Of(app);
            }
            _taps = text.Taps;
            var output = Pending.FirstOrDefault()?.ToString() ?? text.ToString();
            if (output != _last)
                Console.Write("\n" + output);
            _last = output;
            return true;
        }

        /// <summary>Raises Disappearing and Appearing as the renderers do when the pages shown change; false if none did.</summary>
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
                // A rendered page is platform-enabled: its alerts, held back until then, are sent.
                ((IVisualElementController)page).IsPlatformEnabled = true;
                page.SendAppearing();
            }
            return true;
        }

        private static void Handle(Application app, string line)
        {
            line = line.Trim();
            Console.WriteLine("> " + line);
            var dialog = Pending.FirstOrDefault();
            if (line == "quit")
            {
                Quit();
                return;
            }
            if (line == "back")
            {
                if (dialog != null)
                    Answer(dialog, dialog.Cancel, null);
                else
                    Back(app);
                return;
            }
            var parts = line.Split(new[] { ' ' }, 2);
            var text = parts.Length > 1 ? parts[1] : null;
            if (!int.TryParse(parts[0], out var number))
                Note("type N, N text, back or quit");
            else if (dialog != null && number >= 1 && number <= dialog.Options.Count)
                Answer(dialog, number - 1, text);
            else if (dialog == null && number >= 1 && number <= _taps.Count)
                _taps[number - 1](text);
            else
                Note("no item " + number);
        }

        private static void Answer(Dialog dialog, int index, string text)
        {
            Pending.Remove(dialog);
            dialog.Answer(index, text);
        }

        /// <summary>The back button: closes an open menu, else the top modal page unless it handles back, else goes back in the main page.</summary>
        private static void Back(Application app)
        {
            var modal = app.MainPage?.Navigation.ModalStack.LastOrDefault();
            var menu = _shown.OfType<FlyoutPage>().LastOrDefault(f => f.IsPresented);
            if (menu != null)
                menu.IsPresented = false;
            else if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    app.MainPage.Navigation.PopModalAsync();
            }
            else if (app.MainPage == null || !app.MainPage.SendBackButtonPressed())
                Note("nothing to go back to: on the phone the app would close; type quit to end");
        }
    }
}
