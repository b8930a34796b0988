/*
 * Sits between its callers and IConfigurationDataStore. The store gives catalogue records and the
 * file path for each record id, and this class reads and writes the XML and picture files under
 * those paths. An import hashes and parses the XML and fills the record from the parse. It then
 * saves the record, so the id exists, and only then writes the files named after that id. Deletion
 * removes the files first and the record last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.ConfigurationService;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.PersistenceService.Contracts;

namespace Syrovio.TFTBackend.PersistenceService
{
    /// <summary>
    /// Stores imported device descriptions: the XML as "id.xml" in the database folder, its picture as "id.png" beside
    /// it, and a catalogue record with the driver it describes; the name of the file imported stays free for the
    /// file itself, which the import service keeps there. An import of the same name replaces the earlier one; content
    /// already stored under another name is not stored twice.
    /// </summary>
    public class PersistenceService : IPersistenceService
    {
        /// <summary>
        /// Compared without regard to case against the imported name to set IsOsrtup, so "a.OSRTUP"
        /// counts too.
        /// </summary>
        private const string OsrtupExtension = ".osrtup";

        private readonly IConfigurationDataStore _configurationDataStore;

        public PersistenceService(IConfigurationDataStore configurationDataStore)
        {
            _configurationDataStore = configurationDataStore;
        }

        public Task<EcgDeviceInfo> SelectDevice(EcgSelector selector)
        {
            return _configurationDataStore.LoadAllConfigurationsWithGtin(selector);
        }

        public Task<List<EcgDeviceInfo>> SelectGetAvailableOstrupConfigurations()
        {
            return _configurationDataStore.LoadAllOstrupConfigurations();
        }

        /// <summary>
        /// The stored description of a catalogue record; null for no record (a device not in the catalogue).
        /// </summary>
        public EcgTuple GetDeviceConfiguration(EcgDeviceInfo ecgDeviceInfo)
        {
            if (ecgDeviceInfo == null)
                return null;
            // The picture is optional and a missing png gives ThePicture null. The xml file is
            // read unconditionally.
            var picturePath = _configurationDataStore.GetFileName(ecgDeviceInfo.Id, "png");
            return new EcgTuple
            {
                FileName = ecgDeviceInfo.FileName,
                Xml = File.ReadAllText(_configurationDataStore.GetFileName(ecgDeviceInfo.Id, "xml")),
                ThePicture = File.Exists(picturePath) ? File.ReadAllBytes(picturePath) : null
            };
        }

        public async Task ImportConfiguration(string fileName, Stream xmlStream, Stream pictureStream)
        {
            // Only the last path segment is kept, so a full path and its bare file name give the
            // same stored FileName and the same replace lookup below.
            fileName = Path.GetFileName(fileName);
            var xml = ReadText(xmlStream);
            // SHA-256 of the decoded text taken as UTF-8, in uppercase hex; IsHashExisting
            // compares this string.
            var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(xml)));
            var configuration = new DeviceDescriptionFileLoader().Deserialize(xml);

            var existing = (await _configurationDataStore.LoadAllConfigurationEcgDeviceInfos()).Find(d => d.FileName == fileName);
            // Duplicate content is skipped only for a new name. A name already stored always goes
            // on and is overwritten, even with unchanged content.
            if (existing == null && await _configurationDataStore.IsHashExisting(hash))
            {
                Logger.Trace("PersistenceService.ImportConfiguration: content of " + fileName + " is stored already");
                return;
            }

            // Reusing the found record keeps its Id, so the update and the files written
            // afterwards land on the same id.xml and id.png as before.
            var deviceInfo = existing ?? new EcgDeviceInfo { FileName = fileName };
            deviceInfo.Gtin = configuration.Selector.Gtin;
            deviceInfo.Selector = configuration.Selector.ToString();
            deviceInfo.BasicCode = configuration.BasicCode;
            deviceInfo.Description = configuration.DeviceDescription ?? configuration.LuminaireName;
            deviceInfo.IsOsrtup = fileName.EndsWith(OsrtupExtension, StringComparison.OrdinalIgnoreCase);
            deviceInfo.Hash = hash;

            // The folder must exist before the file writes below; CreateDirectory does nothing
            // when it already exists.
            Directory.CreateDirectory(_configurationDataStore.DatabaseDirectory);
            // The insert must come before the file names are built. InsertConfiguration fills the
            // record's Id, and a new record would otherwise still carry 0 and write 0.xml.
            if (existing == null)
                await _configurationDataStore.InsertConfiguration(deviceInfo);
            else
                await _configurationDataStore.UpdateAsync(deviceInfo);
            File.WriteAllText(_configurationDataStore.GetFileName(deviceInfo.Id, "xml"), xml);

            // An empty or absent picture writes nothing, so an earlier id.png from a previous
            // import of the same name stays.
            var picture = ReadBytes(pictureStream);
            if (picture != null)
                File.WriteAllBytes(_configurationDataStore.GetFileName(deviceInfo.Id, "png"), picture);
        }

        public EcgTuple ImportFamilyConfiguration(Stream xmlStream, Stream pictureStream)
        {
            // Only reads the two streams; nothing is parsed, hashed or stored, and FileName stays
            // unset.
            return new EcgTuple { Xml = ReadText(xmlStream), ThePicture = ReadBytes(pictureStream) };
        }

        public async Task DeleteConfiguration(int id)
        {
            var deviceInfo = await _configurationDataStore.LoadAsync(id);
            if (deviceInfo == null)
                return;
            // Removes the copy under its imported name as well as the id-named files. The record
            // goes last, so a failing delete leaves it in the catalogue.
            File.Delete(StoragePath(deviceInfo.FileName));
            File.Delete(_configurationDataStore.GetFileName(id, "xml"));
            File.Delete(_configurationDataStore.GetFileName(id, "png"));
            await _configurationDataStore.RemoveAsync(deviceInfo);
        }

        private string StoragePath(string fileName) => Path.Combine(_configurationDataStore.DatabaseDirectory, fileName);

        private static string ReadText(Stream stream)
        {
            // Rewinds seekable streams so one already read is taken from its start. The reader is
            // not disposed, so the caller's stream stays open.
            if (stream.CanSeek)
                stream.Position = 0;
            return new StreamReader(stream).ReadToEnd();
        }

        private static byte[] ReadBytes(Stream stream)
        {
            if (stream == null)
                return null;
            if (stream.CanSeek)
                stream.Position = 0;
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            // An empty stream counts as no picture, so callers get null rather than a zero-length
            // array.
            return memory.Length > 0 ? memory.ToArray() : null;
        }
    }
}
