/*
 * Holds a device description, and ConfigurationService sets FileName and ThePicture after loading.
 * The collections and Selector start non-null, so a fresh Configuration, which the service uses
 * when there is no description, gives empty dictionaries and an invalid selector with GTIN 0.
 */
using System.Collections.Generic;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.ConfigurationService.Contracts;

namespace Syrovio.TFTBackend.ConfigurationService.DataModel
{
    /// <summary>
    /// The device description that DeviceDescriptionFileLoader reads.
    /// </summary>
    public class Configuration : IConfiguration
    {
        public Dictionary<string, EcgProperty> PropertyDictonary { get; set; } = new Dictionary<string, EcgProperty>();

        public Dictionary<string, Permission> PermissionsDictonary { get; set; } = new Dictionary<string, Permission>();

        public Dictionary<string, OperatingMode> OperatingModesDictonary { get; set; } = new Dictionary<string, OperatingMode>();

        public List<string> InterfaceTypes { get; set; } = new List<string>();

        public string LuminaireName { get; set; }

        public string BasicCode { get; set; }

        public string DeviceDescription { get; set; }

        public string ImageFileName { get; set; }

        public string FileName { get; set; }

        public string CLOZigzag { get; set; }

        public byte[] ThePicture { get; set; }

        /// <summary>
        /// Gtin has no initializer and stays null until it is set.
        /// </summary>
        public Gtin Gtin { get; set; }

        public EcgSelector Selector { get; set; } = new EcgSelector();

        /// <summary>
        /// FW_Major follows Selector's firmware version and reads 0 if Selector has been set to
        /// null.
        /// </summary>
        public byte FW_Major => Selector?.FWVersion ?? 0;

        public uint NewMasterPassword { get; set; }

        public uint OldMasterPassword { get; set; }

        public uint ReworkKey { get; set; }

        public bool UnlockDriver { get; set; }
    }
}
