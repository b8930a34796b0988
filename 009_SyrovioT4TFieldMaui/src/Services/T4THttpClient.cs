using Syrovio.T4TField.Maui.Contracts;

namespace Syrovio.T4TField.Maui.Services
{
    /// <summary>
    /// One HttpClient for the whole app (registered as a singleton).
    /// </summary>
    public class T4THttpClient : HttpClient, IT4THttpClient
    {
    }
}
