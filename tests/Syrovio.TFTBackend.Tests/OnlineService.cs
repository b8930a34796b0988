using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.TFTBackend.Tests
{
    /// <summary>
    /// The online service as the REST client reaches it in a test: a request is answered with the content given for its
    /// path (else with nothing), and each body posted is kept with its path.
    /// </summary>
    internal class OnlineService : HttpMessageHandler
    {
        public const string Url = "http://t4t.test/";

        private readonly Dictionary<string, string> _answers;

        public OnlineService(params (string Path, string Content)[] answers)
        {
            _answers = answers.ToDictionary(a => a.Path, a => a.Content);
        }

        public BlockingCollection<(string Path, string Body)> Posted { get; } = new BlockingCollection<(string Path, string Body)>();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var path = request.RequestUri.AbsolutePath.TrimStart('/');
            if (request.Content != null)
                Posted.Add((path, await request.Content.ReadAsStringAsync(cancellationToken)));
            return new HttpResponseMessage(System.Net.HttpStatusCode.OK)
            {
                Content = new StringContent(_answers.TryGetValue(path, out var content) ? content : string.Empty, Encoding.UTF8)
            };
        }
    }
}
