/*
 * Unpacks a zip stream into two in-memory streams that callers read after Decompress returns true:
 * the description entry and an optional picture entry. Each call first clears both properties, so
 * a failed call leaves them null instead of holding the previous archive's streams. The archive is
 * opened with leaveOpen, so the caller's input stream stays open.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Syrovio.TFTBackend.CompressionService.Contracts;

namespace Syrovio.TFTBackend.CompressionService
{
    /// <summary>
    /// Unpacks a configuration file, a zip archive: its first .xml entry (or else its first entry that is not a
    /// picture) is the device description, its first .png entry the picture.
    /// </summary>
    public class CompressionService : ICompressionService
    {
        public Stream DecompressedXmlStream { get; private set; }

        public Stream DecompressedPictureStream { get; private set; }

        public bool Decompress(Stream compressedStream)
        {
            DecompressedXmlStream = null;
            DecompressedPictureStream = null;
            try
            {
                using (var archive = new ZipArchive(compressedStream, ZipArchiveMode.Read, true))
                {
                    // Entries with an empty Name are folder entries; skipping them keeps a folder
                    // from being taken as the description.
                    var files = archive.Entries.Where(e => !string.IsNullOrEmpty(e.Name)).ToList();
                    var picture = files.FirstOrDefault(e => e.Name.EndsWith(".png", StringComparison.OrdinalIgnoreCase));
                    // Without an .xml entry, the first file that is not the picture is used; for
                    // example, an archive of a.png and b.txt gives b.txt as the description.
                    var xml = files.FirstOrDefault(e => e.Name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)) ?? files.FirstOrDefault(e => e != picture);
                    if (xml == null)
                        return false;

                    DecompressedXmlStream = Extract(xml);
                    DecompressedPictureStream = picture != null ? Extract(picture) : null;
                    return true;
                }
            }
            catch (InvalidDataException ex)
            {
                // Only a corrupt or non-zip stream becomes false here; other exceptions thrown
                // while reading reach the caller.
                Logger.Error("CompressionService.Decompress: not a zip archive", ex);
                return false;
            }
        }

        private static Stream Extract(ZipArchiveEntry entry)
        {
            // Copying into memory lets the returned streams outlive the archive, which is disposed
            // when Decompress returns.
            var memory = new MemoryStream();
            using (var entryStream = entry.Open())
                entryStream.CopyTo(memory);
            memory.Position = 0;
            return memory;
        }
    }
}
