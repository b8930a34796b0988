// Stand-in for Acr.UserDialogs (AlertConfig): an alert described by an object.
namespace Acr.UserDialogs
{
    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
    }
}
