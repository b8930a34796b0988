// Stand-in for MvvmCross.Plugin.Email (IMvxComposeEmailTask): hands a mail to the platform's mail composer.
namespace MvvmCross.Plugin.Email
{
    public interface IMvxComposeEmailTask
    {
        void ComposeEmail(string to, string cc = null, string subject = null, string body = null, bool isHtml = false, string dialogTitle = null);
    }
}
