// Stand-in for the online service's device-description store: the device descriptions (ECGDescription XML files, and
// the pictures they name) in one folder, listed as the store lists them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Syrovio.TFTBackend.ConfigurationService;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data;

namespace T4TService
{
    /// <summary>
    /// The device descriptions of the folder, read with the backend's DeviceDescriptionFileLoader.
    /// </summary>
    public class DeviceCatalogue
    {
        public const string XmlPath = "dd/xml/";
        public const string PicturePath = "dd/pic/";

        public DeviceCatalogue(string folder)
        {
            Folder = folder;
        }

        public string Folder { get; }

        /// <summary>
        /// One entry per description file, in file-name order; its XML and picture are under XmlPath and PicturePath.
        /// </summary>
        public List<DDInfoData> Infos()
        {
            return Descriptions().Select((d, i) => new DDInfoData
            {
                id = i + 1,
                gtin = d.Configuration.Gtin?.ToString(),
                basicCode = d.Configuration.BasicCode,
                deviceTypeName = d.Configuration.LuminaireName,
                deviceDescription = d.Configuration.DeviceDescription,
                fwVersion = d.Configuration.Selector.FWVersion.ToString(),
                hwVersion = d.Configuration.Selector.HWVersion.ToString(),
                interfaceType = string.Join(",", d.Configuration.InterfaceTypes),
                xmlRef = XmlPath + d.FileName,
                picRef = string.IsNullOrEmpty(d.Configuration.ImageFileName) || File(d.Configuration.ImageFileName) == null ? null : PicturePath + d.Configuration.ImageFileName,
                scopePC = true,
                scopeCloud = true,
                scopeField = true
            }).ToList();
        }

        /// <summary>
        /// The entries in the given scope ("pc", "cloud", "field"; any when empty) whose GTIN, basic code, device type
        /// name or description contains the search text.
        /// </summary>
        public IEnumerable<DDInfoData> Search(string search, string scope)
        {
            return Infos().Where(d =>
                (string.IsNullOrEmpty(search) || new[] { d.gtin, d.basicCode, d.deviceTypeName, d.deviceDescription }.Any(t => t?.Contains(search, StringComparison.OrdinalIgnoreCase) == true)) &&
                (scope?.ToLowerInvariant() switch { "pc" => d.scopePC, "cloud" => d.scopeCloud, "field" => d.scopeField, _ => true }));
        }

        /// <summary>
        /// The path of a file of the folder, or null when there is none of that name.
        /// </summary>
        public string File(string fileName)
        {
            var path = Path.Combine(Folder, Path.GetFileName(fileName));
            return System.IO.File.Exists(path) ? path : null;
        }

        /// <summary>
        /// The description of a driver, by its GTIN, firmware major and hardware major version; null if there is none.
        /// </summary>
        public (string FileName, Configuration Configuration, string Xml) Find(long gtin, byte fwMajor, byte hwMajor)
        {
            return Descriptions().FirstOrDefault(d => d.Configuration.Gtin?.GtinValue == gtin && d.Configuration.Selector.FWVersion == fwMajor && d.Configuration.Selector.HWVersion == hwMajor);
        }

        private IEnumerable<(string FileName, Configuration Configuration, string Xml)> Descriptions()
        {
            foreach (var file in Directory.GetFiles(Folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
            {
                var xml = System.IO.File.ReadAllText(file);
                yield return (Path.GetFileName(file), new DeviceDescriptionFileLoader().Deserialize(xml), xml);
            }
        }
    }
}
