/*
 * Mirrors the manifest resource name and stream lookup methods of System.Reflection.Assembly.
 */
using System.IO;

namespace Syrovio.TFTBackend.Services.Contracts
{
    public interface IResourceService
    {
        string[] GetManifestResourceNames();

        Stream GetManifestResourceStream(string resourceName);
    }
}
