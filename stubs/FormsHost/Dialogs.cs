// Stand-in for the Android platform's alert, action sheet and prompt windows: Page.DisplayAlert, DisplayActionSheet and
// DisplayPromptAsync send their arguments through MessagingCenter, as on the phone, and are shown as a Dialog here.
using ConsoleHost;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    /// <summary>
    /// A chosen option goes back through the arguments' SetResult, which completes the page's
    /// awaiting Display call.
    /// </summary>
    internal static class Dialogs
    {
        private static readonly object Subscriber = new object();

        public static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) =>
            {
                var options = new List<string>();
                if (args.Accept != null)
                    options.Add(args.Accept);
                options.Add(args.Cancel ?? "OK");
                Screen.Show(new Dialog(args.Title, args.Message, options, options.Count - 1, false,
                    (index, text) => args.SetResult(args.Accept != null && index == 0)));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var options = new List<string>();
                if (args.Destruction != null)
                    options.Add(args.Destruction);
                options.AddRange(args.Buttons ?? Enumerable.Empty<string>());
                if (args.Cancel != null)
                    options.Add(args.Cancel);
                Screen.Show(new Dialog(args.Title, null, options, args.Cancel != null ? options.Count - 1 : -1, false,
                    (index, text) => args.SetResult(index >= 0 ? options[index] : args.Cancel)));
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (page, args) =>
            {
                // Android puts the initial value into the prompt's entry; here it is shown in
                // brackets and returned when accept comes with null text.
                var message = args.Message + (!string.IsNullOrEmpty(args.InitialValue) ? $" [{args.InitialValue}]" : string.Empty);
                Screen.Show(new Dialog(args.Title, message, new[] { args.Accept ?? "OK", args.Cancel ?? "Cancel" }, 1, true,
                    (index, text) => args.SetResult(index == 0 ? text ?? args.InitialValue ?? string.Empty : null)));
            });
        }
    }
}
