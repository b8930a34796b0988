namespace Syrovio.T4TField.Maui.Contracts
{
    /// <summary>
    /// The HTTP client the app's services share.
    /// </summary>
    public interface IT4THttpClient
    {
    }
}
