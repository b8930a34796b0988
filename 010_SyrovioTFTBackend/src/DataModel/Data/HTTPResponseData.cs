/*
 * Pairs a data string with a key string, both plainly settable.
 */
namespace Syrovio.TFTBackend.DataModel.Data
{
    public class HTTPResponseData
    {
        public string data { get; set; }
        public string key { get; set; }
    }
}
