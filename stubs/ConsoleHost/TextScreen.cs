// Stand-in for the phone's screen and touch input, the part that knows no UI framework (the hosts' Screen hands in the
// app's start, the current page, the back button, sleep and resume): after every change it prints the current page (or
// the dialog over it) as text with its tappable things numbered, and it reads lines from standard input: `N` taps item
// N, `N text` types text into item N (or picks in it), `back` is the back button, `sleep` and `resume` send the app to
// the background and back (the phone's Home button and the app's return: no touches reach it between them), `quit` (or
// the end of the input) ends the run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Acr.UserDialogs;

namespace ConsoleHost
{
    public sealed class TextScreen
    {
        /// <summary>How long the main loop must be idle before the screen is printed and the next line is read.</summary>
        private const int SettleMs = 200;

        /// <summary>The longest that running animations hold back the next input line: an endless one (a blinking icon) costs this much a line.</summary>
        private const int MaxAnimationWaitMs = 1000;

        /// <summary>The longest that busy work (continuations, posted actions: the app's start) holds back the next input line.</summary>
        private const int MaxWorkWaitMs = 10000;

        /// <summary>The longest that a loading overlay, which takes no touches on the phone, holds back the next input line.</summary>
        private const int MaxLoadingWaitMs = 30000;

        private readonly List<Dialog> _pending = new List<Dialog>();
        private List<Action<string>> _taps = new List<Action<string>>();
        private string _last;
        private volatile bool _quit;

        /// <summary>The app is in the background (`sleep`) until `resume`.</summary>
        private bool _background;

        /// <summary>A loading overlay (IUserDialogs.ShowLoading) lies over the page: input waits until it hides (a dialog over it takes its answer).</summary>
        private volatile bool _loading;

        /// <summary>
        /// Makes the calling thread the app's main thread, whose loop <see cref="Run"/> runs (it is the thread's
        /// SynchronizationContext), and shows the dialogs (<see cref="DialogScreen"/>, UserDialogs.Instance) on this screen.
        /// </summary>
        public TextScreen()
        {
            this.Loop = new MainLoop(Thread.CurrentThread);
            SynchronizationContext.SetSynchronizationContext(this.Loop);
            DialogScreen.Show = this.Show;
            DialogScreen.Hide = this.Hide;
            DialogScreen.Note = Note;
            DialogScreen.Loading = loading => this._loading = loading;
            UserDialogs.Instance = new ConsoleUserDialogs();
        }

        public MainLoop Loop { get; }

        /// <summary>
        /// Runs the main loop with the screen until the input ends or reads `quit`, on the thread that made this screen.
        /// <paramref name="start"/> runs first; <paramref name="page"/> writes the current page, or gives null when showing
        /// it started new work; <paramref name="back"/> is the back button while no dialog is open; <paramref name="sleep"/>
        /// and <paramref name="resume"/> send the app to the background and back, on the main loop.
        /// </summary>
        public void Run(Action start, Func<TextPage> page, Action back, Action sleep = null, Action resume = null)
        {
            this._quit = false;
            var input = new BlockingCollection<Action>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var text = line;
                    input.Add(() => this.Handle(text, back, sleep, resume));
                }
                input.Add(this.Quit);
            }) { IsBackground = true, Name = "screen input" };
            this.Loop.Post(start);
            reader.Start();

            var queues = new[] { this.Loop.Queue, input };
            var lastInput = Environment.TickCount64;
            while (!this._quit)
            {
                var now = Environment.TickCount64;
                if ((now - this.Loop.LastWork < SettleMs && now - lastInput < MaxWorkWaitMs) || (now - this.Loop.LastActivity < SettleMs && now - lastInput < MaxAnimationWaitMs)
                    || (this._loading && this._pending.Count == 0 && now - lastInput < MaxLoadingWaitMs))
                {
                    this.Loop.RunOne(SettleMs / 4);
                    continue;
                }
                if (!this.Update(page))
                    continue;
                var fromInput = BlockingCollection<Action>.TakeFromAny(queues, out var action) == 1;
                MainLoop.Run(action);
                if (fromInput)
                {
                    this.Loop.Touch();
                    lastInput = this.Loop.LastWork;
                }
            }
        }

        /// <summary>Shows a dialog over the page; the next input line answers it. Callable from any thread.</summary>
        public void Show(Dialog dialog) => this.Loop.Post(() => this._pending.Add(dialog));

        /// <summary>Takes a dialog off the screen unanswered (it was closed by code). Callable from any thread.</summary>
        public void Hide(Dialog dialog) => this.Loop.Post(() => this._pending.Remove(dialog));

        /// <summary>Prints a one-line message (a toast, a note from a stand-in).</summary>
        public static void Note(string text) => Console.WriteLine("(" + text + ")");

        /// <summary>Ends <see cref="Run"/> once the action running now is done.</summary>
        public void Quit()
        {
            this._quit = true;
            this.Loop.Post(() => { }, activity: false);
        }

        /// <summary>Prints the screen if it changed; false if writing the page started new work.</summary>
        private bool Update(Func<TextPage> page)
        {
            var text = page();
            if (text == null)
                return false;
            this._taps = text.Taps;
            var output = this._pending.FirstOrDefault()?.ToString() ?? text.ToString();
            if (output != this._last)
                Console.Write("\n" + output);
            this._last = output;
            return true;
        }

        private void Handle(string line, Action back, Action sleep, Action resume)
        {
            line = line.Trim();
            Console.WriteLine("> " + line);
            var dialog = this._pending.FirstOrDefault();
            if (line == "quit")
            {
                this.Quit();
                return;
            }
            if (line == "sleep" || line == "resume")
            {
                var sleeping = line == "sleep";
                if (sleeping == this._background)
                    Note(sleeping ? "the app is in the background already" : "the app is in the foreground already");
                else
                {
                    this._background = sleeping;
                    (sleeping ? sleep : resume)?.Invoke();
                }
                return;
            }
            if (this._background)
            {
                Note("the app is in the background: type resume");
                return;
            }
            if (line == "back")
            {
                if (dialog != null)
                    this.Answer(dialog, dialog.Cancel, null);
                else
                    back();
                return;
            }
            var parts = line.Split(new[] { ' ' }, 2);
            var text = parts.Length > 1 ? parts[1] : null;
            if (!int.TryParse(parts[0], out var number))
                Note("type N, N text, back, sleep, resume or quit");
            else if (dialog != null && number >= 1 && number <= dialog.Options.Count)
                this.Answer(dialog, number - 1, text);
            else if (dialog == null && number >= 1 && number <= this._taps.Count)
                this._taps[number - 1](text);
            else
                Note("no item " + number);
        }

        private void Answer(Dialog dialog, int index, string text)
        {
            this._pending.Remove(dialog);
            dialog.Answer(index, text);
        }
    }
}
