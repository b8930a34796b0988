// Stand-in for the phone's screen and touch input: after every change it prints the current page (or the dialog over
// it) as text with its tappable things numbered, and it reads lines from standard input: `N` taps item N, `N text` types
// text into item N (or picks in it), `back` is the back button, `sleep` and `resume` send the app to sleep and resume it
// (Application.SendSleep/SendResume, as the Android activity's pause and restart do), `quit` (or the end of the input)
// ends the run. The part alike on MAUI is in ../ConsoleHost/Shared/Screen.cs.
using System;
using System.Linq;
using Xamarin.Forms;

namespace FormsHost
{
    public static partial class Screen
    {
        /// <summary>
        /// Starts <paramref name="app"/> (OnStart) and runs the main loop with the screen until the input ends or reads
        /// `quit`. Call it on the thread that called <see cref="Host.Init"/>.
        /// </summary>
        public static void Run(Application app)
        {
            if (Input == null)
                throw new InvalidOperationException("Call FormsHost.Host.Init first.");
            Input.Run(app.SendStart, () => Update(() => PageText.Of(app)), () => Back(app), () =>
            {
                Pausing?.Invoke();
                app.SendSleep();
            }, app.SendResume);
        }

        /// <summary>What the app's own activity does on pause before the app sleeps (`sleep`); set by the start.</summary>
        public static Action Pausing { get; set; }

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
