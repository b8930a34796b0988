using System.Collections.Generic;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.ConfigurationService.DataModel;

namespace Syrovio.TFTBackend.ConfigurationService.Contracts
{
    /// <summary>
    /// A device description read from its XML: identity, meta data, production passwords, permissions, operating
    /// modes and the properties with their places on the tag.
    /// </summary>
    public interface IConfiguration
    {
        Dictionary<string, EcgProperty> PropertyDictonary { get; set; }

        Dictionary<string, Permission> PermissionsDictonary { get; set; }

        Dictionary<string, OperatingMode> OperatingModesDictonary { get; set; }

        List<string> InterfaceTypes { get; set; }

        string LuminaireName { get; set; }

        string BasicCode { get; set; }

        string DeviceDescription { get; set; }

        string ImageFileName { get; set; }

        string FileName { get; set; }

        string CLOZigzag { get; set; }

        byte[] ThePicture { get; set; }

        Gtin Gtin { get; set; }

        EcgSelector Selector { get; set; }

        byte FW_Major { get; }

        uint NewMasterPassword { get; set; }

        uint OldMasterPassword { get; set; }

        uint ReworkKey { get; set; }

        bool UnlockDriver { get; set; }
    }
}
