/*
 * Reads an embedded resource from this assembly into a byte array, locating it by a folder and
 * file name under the namespace of AppResources.
 */
using System;
using System.IO;
using System.Reflection;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Services
{
    public class FileLoaderService : IFileLoaderService
    {
        public byte[] GetFileAsBytes(string fileFolder, string fileName)
        {
            if (fileFolder == null)
            {
                throw new ArgumentNullException(nameof(fileFolder));
            }
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            // Embedded resource names use dots as separators, so folder "Images" and file
            // "logo.png" become "<AppResources namespace>.Images.logo.png".
            var fileStreamPath = $"{typeof(AppResources).Namespace}.{fileFolder}.{fileName}";

            // GetManifestResourceStream returns null when no embedded resource has that exact,
            // case-sensitive name.
            using (var stream = typeof(FileLoaderService).GetTypeInfo().Assembly.GetManifestResourceStream(fileStreamPath))
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
