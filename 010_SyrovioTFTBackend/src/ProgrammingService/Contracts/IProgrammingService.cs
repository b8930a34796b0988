/*
 * Reads, programs, copies and pastes Ecg configurations through NFC tag objects and notifies
 * listeners of changes. ReadDevice yields an EcgSelector, and the property calls read or write
 * EcgProperty lists. The Copy methods return tag objects per tag type, which the matching Paste
 * methods take back while reporting success as a bool.
 */
using System;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.Nfc1.Tag;
using Syrovio.TFTBackend.Nfc2.Tag;
using Syrovio.TFTBackend.Nfc3.Tag;
using Syrovio.TFTBackend.Nfc2.TagStructures;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Syrovio.TFTBackend.ProgrammingService.Contracts
{
    public interface IProgrammingService : INotifyPropertyChanged
    {
        string OsrturStreamBase64 { get; }

        /// <summary>
        /// Takes a cancellation token and a checkCRC flag that defaults to true.
        /// </summary>
        EcgSelector ReadDevice(CancellationToken cancellationToken, bool checkCRC = true);

        void GetPropertyValues(IEnumerable<EcgProperty> properties);

        void ProgramConfiguration(IEnumerable<EcgProperty> properties, string type = "");

        /// <summary>
        /// All three tag arguments default to null, so a caller passes only the tag types it holds.
        /// </summary>
        void ProgramFamilyConfiguration(IEnumerable<EcgProperty> properties, string type = "", Nfc1Tag nfc1Tag = null, Nfc2Tag nfc2Tag = null, Nfc3Tag nfc3Tag = null);

        Nfc2Tag CopyDevice();

        Nfc2Tag CopyDeviceWithoutCRC();

        void RemoveMonitoringDataProperties(List<EcgProperty> properties);

        Nfc3Tag CopyNFC3Device();

        Nfc1Tag CopyNFC1Device();

        bool PasteDevice(Nfc2Tag sourceTag);

        bool PasteDeviceNFC3(Nfc3Tag sourceTag);

        bool PasteFamilyDevice(Nfc1Tag sourceNfc1Tag, Nfc2Tag sourceNfc2Tag, Nfc3Tag sourceNfc3Tag, string waitMessage, string errorOsrtupMessage, string errorFamilyProgrammingMessage);

        bool IsSameDevice();

        bool IsSameFamilyDevice(uint currentPassword);

        NfcTagType GetNfcTagType();

        bool IsNFC3();

        List<string> RetrieveGtinFwHw();

        List<MemoryBank> GetReportMonitoringBankData();

        /// <summary>
        /// Raises progress as an int, separately from the INotifyPropertyChanged notifications.
        /// </summary>
        event EventHandler<int> ProgressChange;

        string ReturnOsrturStreamBase64();

        IEnumerable<EcgProperty> FilterForWritableProperties(IEnumerable<EcgProperty> properties);
    }
}
