/*
 * Reads a resource embedded in this assembly and returns its bytes. The resource name joins the
 * AppResources namespace, the folder and the file name with dots, so folder "Data" and file
 * "a.txt" give "<namespace>.Data.a.txt".
 */
using System;
using System.IO;
using System.Reflection;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Resources;
using static System.String;


namespace Syrovio.Xamarin.Core.Services
{
    public class FileLoaderService : IFileLoaderService
    {
        public byte[] GetFileAsBytes(string fileFolder, string fileName)
        {
            if (fileFolder == null) throw new ArgumentNullException(nameof(fileFolder));
            if (fileName == null) throw new ArgumentNullException(nameof(fileName));

            string path = Format("{0}.{1}.{2}", typeof(AppResources).Namespace, fileFolder, fileName);

            var assemblyService = typeof(FileLoaderService).GetTypeInfo().Assembly;

            // If no resource has that name, the stream is null and CopyTo throws.
            using (Stream fileToRead = assemblyService.GetManifestResourceStream(path))
            {
                using (var memoryDest = new MemoryStream())
                {
                    fileToRead.CopyTo(memoryDest);
                    return memoryDest.ToArray();
                }
            }
        }
    }
}
