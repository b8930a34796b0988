// Stand-in for the phone's screen and touch input: after every change it prints the current page (or the popup or
// dialog over it) as text with its tappable things numbered, and it reads lines from standard input: `N` taps item N,
// `N text` types text into item N (or picks in it), `back` is the back button, `quit` (or the end of the input) ends.
using ConsoleHost;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace MauiHost
{
    public static class Screen
    {
        /// <summary>How long the main loop must be idle before the screen is printed and the next line is read.</summary>
        private const int SettleMs = 200;

        /// <summary>The longest that running animations hold back the next input line: an endless one (a blinking icon) costs this much a line.</summary>
        private const int MaxAnimationWaitMs = 1000;

        /// <summary>The longest that busy work (continuations, posted actions: the app's start) holds back the next input line.</summary>
        private const int MaxWorkWaitMs = 10000;

        private static readonly List<Dialog> Pending = new List<Dialog>();
        private static List<Action<string>> _taps = new List<Action<string>>();
        private static string _last;
        private static volatile bool _quit;
        private static List<Page> _shown = new List<Page>();

        /// <summary>
        /// Opens the app's window as the Android activity does (the App's main page), starts the app and runs the main
        /// loop with the screen until the input ends or reads `quit`. Call it on the thread that called <see cref="Host.Init"/>.
        /// </summary>
        public static void Run(MauiApp mauiApp)
        {
            var loop = Host.Loop ?? throw new InvalidOperationException("Call MauiHost.Host.Init first.");
            _quit = false;
            var context = new MauiContext(new HostServices(mauiApp.Services));
            var application = mauiApp.Services.GetRequiredService<IApplication>();
            var window = (Window)application.CreateWindow(new ActivationState(context));
            var handler = new WindowHandler();
            handler.SetMauiContext(context);
            window.Handler = handler;
            Internals.Call(Internals.Get(window, "AlertManager"), "Subscribe");

            var input = new BlockingCollection<Action>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var text = line;
                    input.Add(() => Handle(window, text));
                }
                input.Add(Quit);
            }) { IsBackground = true, Name = "screen input" };
            loop.Post(() =>
            {
                ((IWindow)window).Created();
                ((IWindow)window).Activated();
            });
            reader.Start();

            var queues = new[] { loop.Queue, input };
            var lastInput = Environment.TickCount64;
            while (!_quit)
            {
                var now = Environment.TickCount64;
                if ((now - loop.LastWork < SettleMs && now - lastInput < MaxWorkWaitMs) || (now - loop.LastActivity < SettleMs && now - lastInput < MaxAnimationWaitMs))
                {
                    loop.RunOne(SettleMs / 4);
                    continue;
                }
                if (!Update(window))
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

        /// <summary>Shows a dialog over the page; the next input line answers it. Callable from any thread.</summary>
        public static void Show(Dialog dialog) => Host.Loop.Post(() => Pending.Add(dialog));

        /// <summary>Takes a dialog off the screen unanswered (it was closed by code). Callable from any thread.</summary>
        public static void Hide(Dialog dialog) => Host.Loop.Post(() => Pending.Remove(dialog));

        /// <summary>
        /// The popups shown over the page (a popup package's open popups, the top one last): the screen prints the top one
        /// in place of the page. Set by the start, e.g. <c>() => Popup.OpenPopups</c>.
        /// </summary>
        public static Func<IReadOnlyList<View>> Popups { get; set; }

        /// <summary>What `back` does to the top popup (e.g. close it where it may be dismissed); null: back leaves it.</summary>
        public static Action<View> PopupBack { get; set; }

        /// <summary>Prints a one-line message (a toast, a note from a stand-in).</summary>
        public static void Note(string text) => Console.WriteLine("(" + text + ")");

        /// <summary>Ends <see cref="Run"/> once the action running now is done.</summary>
        public static void Quit()
        {
            _quit = true;
            Host.Loop?.Post(() => { }, activity: false);
        }

        /// <summary>Sends appearing to a page that came up, prints the screen if it changed; false if that started new work.</summary>
        private static bool Update(Window window)
        {
            var popups = Popups?.Invoke() ?? Array.Empty<View>();
            var text = PageText.Of(window, popups);
            if (Appear(text.Shown))
            {
                if (Host.Loop.Queue.Count > 0)
                    return false;
                text = PageText.Of(window, popups);
            }
            _taps = text.Taps;
            var output = Pending.FirstOrDefault()?.ToString() ?? text.ToString();
            if (output != _last)
                Console.Write("\n" + output);
            _last = output;
            return true;
        }

        /// <summary>Raises Disappearing and Appearing as the handlers do when the pages shown change; false if none did.</summary>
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

        private static void Handle(Window window, string line)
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
                    Back(window);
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

        /// <summary>The back button: goes to the top popup, else closes an open menu, else goes to the window (modal pages, navigation).</summary>
        private static void Back(Window window)
        {
            var menu = _shown.OfType<FlyoutPage>().LastOrDefault(f => f.IsPresented);
            var popups = Popups?.Invoke() ?? Array.Empty<View>();
            if (popups.Count > 0)
            {
                if (PopupBack != null)
                    PopupBack(popups[popups.Count - 1]);
                else
                    Note("the popup stays");
            }
            else if (menu != null)
                menu.IsPresented = false;
            else if (!((IWindow)window).BackButtonClicked())
                Note("nothing to go back to: on the phone the app would close; type quit to end");
        }
    }
}
