// Stand-in for MvvmCross.Plugin.Email's Android mail composer (IMvxComposeEmailTask): the mail is printed.
using MvvmCross.Plugin.Email;

namespace FormsHost.Bt
{
    public class ComposeEmailTask : IMvxComposeEmailTask
    {
        public void ComposeEmail(string to, string cc = null, string subject = null, string body = null, bool isHtml = false, string dialogTitle = null)
        {
            Screen.Note($"e-mail \"{dialogTitle}\": to {to}, cc {cc}, subject \"{subject}\"{(isHtml ? " (html)" : string.Empty)}: {body}");
        }
    }
}
