using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Resources;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Utils
{
    public static class InputUtils
    {
        public static async Task<bool> RequestInputAsync(IUserDialogs userDialogs, PromptConfig config, int maxSize)
        {
            config.MaxLength = config.MaxLength == null ? maxSize : config.MaxLength;

            while (true)
            {
                var customCommands = config.OnAction; // cache custom buttons action

                var prompt = await userDialogs.PromptAsync(config);

                // canceled
                if (!prompt.Ok)
                {
                    return false;
                }

                config.OnAction = customCommands; // restore custom buttons action
                config.Text = Utils.GetOnlyAsciiSuportedString(prompt.Text).Trim();

                // We require a non-empty valid input
                if (config.Text.Length == 0)
                {
                    continue;
                }

                // Prevent to long inputs
                if(config.Text.Length > maxSize)
                {
                    config.Text = config.Text.Substring(0, maxSize);
                }
                else if(config.Text == prompt.Text)
                {
                    // all right, we have asserted the input and accept it
                    break;
                }
            }

            return true;
        }
    }
}
