// Stand-in for the Android window's services: the app's services, plus the window's alert, action sheet and prompt
// windows, which MAUI looks up under its keys (Microsoft.Maui.Controls.DisplayAlert, ...) and which show a Dialog here.
using ConsoleHost;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace MauiHost
{
    internal sealed class HostServices : IServiceProvider, IKeyedServiceProvider
    {
        private readonly IServiceProvider _app;
        private readonly Dictionary<(Type, string), object> _dialogs = new Dictionary<(Type, string), object>
        {
            [(typeof(Func<Page, AlertArguments, Task<bool>>), "Microsoft.Maui.Controls.DisplayAlert")] = new Func<Page, AlertArguments, Task<bool>>(Alert),
            [(typeof(Func<Page, ActionSheetArguments, Task<string>>), "Microsoft.Maui.Controls.DisplayActionSheet")] = new Func<Page, ActionSheetArguments, Task<string>>(ActionSheet),
            [(typeof(Func<Page, PromptArguments, Task<string>>), "Microsoft.Maui.Controls.DisplayPrompt")] = new Func<Page, PromptArguments, Task<string>>(Prompt),
        };

        public HostServices(IServiceProvider app)
        {
            this._app = app;
        }

        public object GetService(Type serviceType) => this._app.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey) =>
            serviceKey is string key && this._dialogs.TryGetValue((serviceType, key), out var dialog)
                ? dialog
                : (this._app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            this.GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} under {serviceKey}.");

        private static Task<bool> Alert(Page page, AlertArguments args)
        {
            var options = new List<string>();
            if (args.Accept != null)
                options.Add(args.Accept);
            options.Add(args.Cancel ?? "OK");
            return Ask(args.Title, args.Message, options, options.Count - 1, false, (index, text) => args.Accept != null && index == 0);
        }

        private static Task<string> ActionSheet(Page page, ActionSheetArguments args)
        {
            var options = new List<string>();
            if (args.Destruction != null)
                options.Add(args.Destruction);
            options.AddRange(args.Buttons ?? Enumerable.Empty<string>());
            if (args.Cancel != null)
                options.Add(args.Cancel);
            return Ask(args.Title, null, options, args.Cancel != null ? options.Count - 1 : -1, false, (index, text) => index >= 0 ? options[index] : args.Cancel);
        }

        /// <summary>
        /// The prompt's Placeholder, MaxLength and Keyboard are ignored in this stub, unlike MAUI's
        /// Android prompt, which applies them to its text field. The initial value is shown in
        /// brackets after the message rather than filled into a field, and accepting with null text
        /// returns that initial value.
        /// </summary>
        private static Task<string> Prompt(Page page, PromptArguments args)
        {
            var message = args.Message + (!string.IsNullOrEmpty(args.InitialValue) ? $" [{args.InitialValue}]" : string.Empty);
            return Ask(args.Title, message, new[] { args.Accept ?? "OK", args.Cancel ?? "Cancel" }, 1, true,
                (index, text) => index == 0 ? text ?? args.InitialValue ?? string.Empty : null);
        }

        internal static Task<T> Ask<T>(string title, string message, IList<string> options, int cancel, bool takesText, Func<int, string, T> result)
        {
            var answer = new TaskCompletionSource<T>();
            Screen.Show(new Dialog(title, message, options, cancel, takesText, (index, text) => answer.TrySetResult(result(index, text))));
            return answer.Task;
        }
    }
}
