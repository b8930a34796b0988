// Stand-in for the phone's screen and touch input: after every change it prints the current page (or the popup or
// dialog over it) as text with its tappable things numbered, and it reads lines from standard input: `N` taps item N,
// `N text` types text into item N (or picks in it), `back` is the back button, `sleep` and `resume` send the app to the
// background and back (the window's lifecycle, as the Android activity drives it), `quit` (or the end of the input) ends.
// The part alike on Xamarin.Forms is in ../ConsoleHost/Shared/Screen.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace MauiHost
{
    public static partial class Screen
    {
        /// <summary>
        /// Opens the app's window as the Android activity does (the App's main page), starts the app and runs the main
        /// loop with the screen until the input ends or reads `quit`. Call it on the thread that called <see cref="Host.Init"/>.
        /// </summary>
        public static void Run(MauiApp mauiApp)
        {
            if (Input == null)
                throw new InvalidOperationException("Call MauiHost.Host.Init first.");
            var context = new MauiContext(new HostServices(mauiApp.Services));
            var application = mauiApp.Services.GetRequiredService<IApplication>();
            var window = (Window)application.CreateWindow(new ActivationState(context));
            var handler = new WindowHandler();
            handler.SetMauiContext(context);
            window.Handler = handler;
            Internals.Call(Internals.Get(window, "AlertManager"), "Subscribe");

            Input.Run(() =>
            {
                ((IWindow)window).Created();
                ((IWindow)window).Activated();
            }, () =>
            {
                var popups = Popups?.Invoke() ?? Array.Empty<View>();
                return Update(() => PageText.Of(window, popups));
            }, () => Back(window), () =>
            {
                // the activity's OnPause and OnStop: the window is deactivated, then stopped (the App's OnSleep)
                ((IWindow)window).Deactivated();
                ((IWindow)window).Stopped();
            }, () =>
            {
                // the activity's OnRestart and OnResume: the window is resumed (the App's OnResume), then activated
                ((IWindow)window).Resumed();
                ((IWindow)window).Activated();
            });
        }

        /// <summary>
        /// The popups shown over the page (a popup package's open popups, the top one last): the screen prints the top one
        /// in place of the page. Set by the start, e.g. <c>() => Popup.OpenPopups</c>.
        /// </summary>
        public static Func<IReadOnlyList<View>> Popups { get; set; }

        /// <summary>What `back` does to the top popup (e.g. close it where it may be dismissed); null: back leaves it.</summary>
        public static Action<View> PopupBack { get; set; }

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
