using Syrovio.TFTBackend.BaseTypes.Exceptions;
using Syrovio.TFTBackend.CompressionService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.CryptographyService.Contracts;
using Syrovio.TFTBackend.ImportService.Contracts;
using Syrovio.TFTBackend.Messaging.Events;
using Syrovio.TFTBackend.PersistenceService.Contracts;
using System;
using System.Threading.Tasks;
using System.IO;
using MvvmCross.Plugin.Messenger;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Syrovio.TFTBackend.ImportService
{
    public class ImportService : IImportService
    {
        private readonly ICryptographyService _cryptographyService;
        private readonly ICompressionService _compressionService;
        private readonly IPersistenceService _persistenceService;
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// The folder where imported configuration files are kept.
        /// </summary>
        public static string InternalStoragePath => DatabaseService.ConnectionProvider.DefaultDirectory;

        public ImportService(ICompressionService compressionService, ICryptographyService cryptographyService, IPersistenceService persistenceService, IMvxMessenger messenger)
        {
            _compressionService = compressionService;
            _cryptographyService = cryptographyService;
            _persistenceService = persistenceService;
            _messenger = messenger;
        }

        public async Task<bool> Import(string fileName, Stream configurationStream)
        {
            try
            {   
                Logger.Trace("ImportService.Import importing " + fileName);

                if (_compressionService.Decompress(configurationStream))
                {
                    using (MemoryStream deflatedStreamInMemory = new MemoryStream())
                    {
                        // Ensure we have a stream position at beginning
                        if (_compressionService.DecompressedXmlStream.CanSeek == true)
                        {
                            _compressionService.DecompressedXmlStream.Position = 0;
                        }

                        _compressionService.DecompressedXmlStream.CopyTo(deflatedStreamInMemory);
                        String xmlData = PeekAtContentOfStream(deflatedStreamInMemory);

                        // Peek at the xml. Could be enrypted or compressed. 
                        if (_persistenceService != null && !string.IsNullOrEmpty(xmlData))
                        {

                            // if there isn't xml this may be an encrypted osrtup
                            await _persistenceService.ImportConfiguration(fileName, (!IsValidXml(xmlData) ? _cryptographyService.Decrypt(deflatedStreamInMemory, "") : deflatedStreamInMemory), _compressionService.DecompressedPictureStream);

                            // the file itself is kept too: its report and its family variant are read from it
                            configurationStream.Position = 0;
                            using (var keptFile = File.Create(Path.Combine(InternalStoragePath, Path.GetFileName(fileName))))
                                configurationStream.CopyTo(keptFile);

                            _messenger.Publish<OsrtupImportFinished>(new OsrtupImportFinished(this));

                            return true;
                        }
                    }
                }
                else
                {
                    Logger.Error("ImportService.Import Error in decompress " + fileName);
                }
            }
            catch(OperationFailedException ofEx)
            {
                // This import was OK, but the operation failed due to "Max Elements".
                // Just return true so the the toast is added to the system list.
                Logger.Exception("Exception in ImportService.Import", ofEx);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Exception("Exception in ImportService.Import",ex);
            }

            return false;
        }
        
        /// <summary>
        /// Imports a family variant: unpacks and, if it is not plain XML, decrypts it, and reads it without storing it.
        /// </summary>
        public EcgTuple ImportFamilyConfiguration(Stream configurationStream)
        {
            if (!_compressionService.Decompress(configurationStream))
            {
                Logger.Error("ImportService.ImportFamilyConfiguration Error in decompress");
                return null;
            }

            var deflatedStreamInMemory = new MemoryStream();
            _compressionService.DecompressedXmlStream.CopyTo(deflatedStreamInMemory);
            String xmlData = PeekAtContentOfStream(deflatedStreamInMemory);

            return _persistenceService.ImportFamilyConfiguration(!IsValidXml(xmlData) ? _cryptographyService.Decrypt(deflatedStreamInMemory, "") : deflatedStreamInMemory, _compressionService.DecompressedPictureStream);
        }

        /// <summary>
        /// Stores a configuration that the download store gave as XML and picture.
        /// </summary>
        public async Task<bool> ImportFromDDStore(string fileName, Stream xmlStream, Stream pictureStream)
        {
            try
            {
                await _persistenceService.ImportConfiguration(fileName, xmlStream, pictureStream);
                _messenger.Publish(new OsrtupImportFinished(this));
                return true;
            }
            catch (Exception ex)
            {
                Logger.Exception("Exception in ImportService.ImportFromDDStore", ex);
                return false;
            }
        }

        /// <summary>
        /// Reads the content of the stream from its beginning, and leaves the stream at its beginning.
        /// </summary>
        private String PeekAtContentOfStream(MemoryStream memoryStream)
        {
            memoryStream.Position = 0;
            var content = new StreamReader(memoryStream).ReadToEnd();
            memoryStream.Position = 0;
            return content;
        }


        /// <summary>
        /// Checks to see if a given string has valid Xml.
        /// Method first checks for valid strings then checks to see if Regex matches an xml pattern.
        /// </summary>
        /// <param name="xmlString">XML string value that needs to be validated.</param>
        /// <returns>Bool either True or False</returns>
        public static bool IsValidXml(string xmlString)
        {
            Regex regex = new Regex(@"<\w+>[^<]+</\w+>");

            if (string.IsNullOrEmpty(xmlString) || !regex.IsMatch(xmlString))
            {
                return false;
            }
            try
            {
                XDocument.Parse(xmlString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
