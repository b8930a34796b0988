/*
 * Prompts until the user cancels or enters non-empty text that needs no cleaning. The accepted
 * text is left in config.Text, and the returned flag only says whether it was accepted.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace Syrovio.Bt.Core.Utils
{
    public static class InputUtils
    {
        public static async Task<bool> RequestInputAsync(IUserDialogs userDialogs, PromptConfig config, int maxSize)
        {
            if (!config.MaxLength.HasValue)
            {
                config.MaxLength = maxSize;
            }

            while (true)
            {
                var onAction = config.OnAction;
                var r = await userDialogs.PromptAsync(config);

                if (!r.Ok)
                {
                    return false;
                }

                // OnAction is reset to the value saved before PromptAsync, so every round prompts
                // with the caller's callback.
                config.OnAction = onAction;
                config.Text = Utils.GetOnlyAsciiSupportedString(r.Text).Trim();

                if (config.Text.Length == 0)
                    continue;

                // Text that is too long is cut and shown again. With maxSize 5, "Hello world"
                // reprompts with "Hello".
                if (config.Text.Length > maxSize)
                {
                    config.Text = config.Text.Substring(0, maxSize);
                    continue;
                }

                // If cleaning or trimming changed the input, the cleaned text is shown again for
                // the user to confirm.
                if (config.Text == r.Text)
                    break;
            }

            return true;
        }
    }
}
