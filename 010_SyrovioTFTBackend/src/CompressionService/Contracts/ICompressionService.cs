using System.IO;

namespace Syrovio.TFTBackend.CompressionService.Contracts
{
    /// <summary>
    /// Unpacks a configuration file: a zip archive holding the device description XML and its picture.
    /// </summary>
    public interface ICompressionService
    {
        bool Decompress(Stream compressedStream);

        Stream DecompressedXmlStream { get; }

        Stream DecompressedPictureStream { get; }
    }
}
