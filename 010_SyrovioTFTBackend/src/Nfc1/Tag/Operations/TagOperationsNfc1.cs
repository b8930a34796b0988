/*
 * Drives a complete read or write of an Nfc1Tag, reporting percent progress through the supplied
 * handler and delegating byte access to LowLevelOperationsNfc1. A read goes through the
 * identification registers, a device lookup by GTIN and firmware and hardware major versions,
 * family configuration selection, a CRC check of the configuration's quasi-constant and frequently
 * changing segments, then every content property and the serial number. A write pushes each
 * non-read-only property named in the tag's current values, recomputes the CRC flag and ends with
 * the final block. Reads turn stage failures into false; writes log and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.log4net;
using Syrovio.TFTBackend.Nfc1.TagStructures;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.Exceptions;
using Syrovio.TFTBackend.PersistenceService;
using Syrovio.TFTBackend.PersistenceService.Contracts;

namespace Syrovio.TFTBackend.Nfc1.Tag.Operations
{
    public class TagOperationsNfc1
    {
        #region private member

        private readonly INfcReader _reader;
        private readonly LowLevelOperationsNfc1 _lowLevelOperationsNfc1;
        /// <summary>
        /// Invoked at every step with no null check, so the constructor must receive a non-null
        /// handler.
        /// </summary>
        private readonly EventHandler<int> _progressEvent; //not null
        /// <summary>
        /// Progress reached just before content properties are read; it is also the budget split
        /// across the per-property increments.
        /// </summary>
        private const int ReadMemoryBanksProgressValue = 25;
        private readonly IConfigurationService _configurationService;
        private readonly IPersistenceService _persistenceService;
        private static readonly ILog log = LogManager.GetLogger();
        #endregion

        public TagOperationsNfc1(INfcReader reader, EventHandler<int> progressEvent, IConfigurationService configurationService, IPersistenceService persistenceService)
        {
            _reader = reader;
            _lowLevelOperationsNfc1 = new LowLevelOperationsNfc1(reader);
            _progressEvent = progressEvent;
            _configurationService = configurationService;
            _persistenceService = persistenceService;
        }

        /// <summary>
        /// Returns false when a stage fails, and the catch resets tag fields according to that
        /// stage. Only NfcReaderException is caught, so cancellation throws
        /// OperationCanceledException out to the caller, as do any other exceptions.
        /// </summary>
        public bool ReadTag(Nfc1Tag tag, CancellationToken cancellationToken)
        {
            var result = true;
            log.Info("Reading the tag ...");
            try
            {
                tag.NfcTagSerial = _reader.NfcTagSerial;
                //stop reading if user cancel
                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent.Invoke(this, 10);
                result = _lowLevelOperationsNfc1.ReadDeviceIdentificationRegisters(tag);
                if (!result)
                    throw new NfcReaderException("DeviceIdentificationRegisters");


                var devIds = tag.DeviceIdentificationRegistersNfc1;
                var selectedEcgSelector = new EcgSelector(devIds.Gtin, devIds.FwMajorVersion, devIds.HwMajorVersion);
                var configuration = SelectConfiguration(selectedEcgSelector);

                //stop reading if user cancel
                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent.Invoke(this, 15);

                // An unknown device ends the read with false before the CRC stage, leaving
                // progress at 15 and the registers already filled.
                if (configuration == null)
                    return false;

                //check CRC for constant and frequency changing segments
                var crcIsCorrect = true;
                // CrcValidator is given the configuration's property dictionary and a segment
                // type; a false from either segment marks the tag and aborts the read.
                crcIsCorrect &= CrcValidator.CalculateAndWriteCrc(configuration.PropertyDictonary, Allocation.Type.QUASI_CONSTANT);
                crcIsCorrect &= CrcValidator.CalculateAndWriteCrc(configuration.PropertyDictonary, Allocation.Type.FREQUENTLY_CHANGING);
                tag.CrcIsCorrect = crcIsCorrect;

                if (!crcIsCorrect)
                    throw new NfcReaderException("CRC");

                //stop reading if user cancel
                cancellationToken.ThrowIfCancellationRequested();
                _progressEvent.Invoke(this, ReadMemoryBanksProgressValue);

                result = ReadContentPropertiesValues(tag, configuration.PropertyDictonary, cancellationToken);
                if (!result)
                    throw new NfcReaderException("ContentPropertiesValues");

                // The serial-number result becomes the return value, so a failed serial read
                // returns false even though progress reaches 100 and success is logged.
                result = _lowLevelOperationsNfc1.ReadSerialNumber(tag);
                _progressEvent.Invoke(this, 100);
                log.Info("Reading the tag success");
            }
            catch (NfcReaderException e)
            {
                log.Error(e);
                result = false;

                // The cases fall through on purpose: a register failure also clears the CRC flag,
                // and a CRC failure then reaches the content stage. There, a false CRC flag sets
                // the values to null, whereas a content failure with a valid CRC leaves an empty
                // dictionary.
                switch (e.Message)
                {
                    case "DeviceIdentificationRegisters":
                        tag.DeviceIdentificationRegistersNfc1 = new DeviceIdentificationRegistersNfc1();
                        goto case "CRC";
                    case "CRC":
                        tag.CrcIsCorrect = false;
                        goto case "ContentPropertiesValues";
                    case "ContentPropertiesValues":
                        if (tag.CrcIsCorrect)
                        {
                            tag.ContentPropertiesValues = new Dictionary<string, long>();
                        }
                        else
                        {
                            tag.ContentPropertiesValues = null;
                        }
                        goto default;
                    default:
                        log.Info("Reading the tag error");
                        
                        break;
                }
            }

            log.Info("Reading the tag done");
            return result;
        }

        /// <summary>
        /// Blocks on the persistence task's Result; returns null when no device matches the
        /// selector, which ReadTag treats as a failed read.
        /// </summary>
        public IConfiguration SelectConfiguration(EcgSelector selector)
        {
            EcgDeviceInfo device = _persistenceService.SelectDevice(selector).Result;
            if (device != null)
            {
                var deviceConfiguration = _persistenceService.GetDeviceConfiguration(device);
                return _configurationService.SelectFamilyConfiguration(deviceConfiguration);
            }
            return null;
        }

        /// <summary>
        /// Replaces the tag's values only when the CRC flag is set. Example: 10 properties give an
        /// increment of ceil(25 / 10) = 3, so ten successful reads move progress 28, 31, up to 55.
        /// A failed property adds nothing, but the loop continues and the method returns false.
        /// </summary>
        private bool ReadContentPropertiesValues(Nfc1Tag tag, Dictionary<string, EcgProperty> properties, CancellationToken cancellationToken)
        {
            var readError = false;

            if (tag.CrcIsCorrect)
            {
                tag.ContentPropertiesValues = new Dictionary<string, long>();
                log.Info("Reading all memory banks");
                var adder = (int) Math.Ceiling(new decimal(ReadMemoryBanksProgressValue) / properties.Count); // counts property dictonary entries
                int eventADder = ReadMemoryBanksProgressValue;
                foreach (var property in properties.Values)
                {
                    //stop reading if user cancel
                    cancellationToken.ThrowIfCancellationRequested();
                    log.Info("Reading " + property.PropertyName);
                    var ret = _lowLevelOperationsNfc1.ReadContentPropertyValue(tag, property);
                    if (ret)
                    {
                        //progress update
                        _progressEvent.Invoke(this, eventADder += adder);
                    }
                    else
                    {
                        readError = true;
                    }
                }
            }
            else
            {
                log.Error("Error reading all memory banks, CRC invalid!");
                tag.ContentPropertiesValues = new Dictionary<string, long>();
            }
            
            return !readError;
        }

        /// <summary>
        /// Progress goes 20, then per-property steps, then 100. Any exception is logged and
        /// rethrown, so callers must handle it; the CRC flag is set before the final block is
        /// written.
        /// </summary>
        public void WriteTag(Nfc1Tag tag, Dictionary<string, EcgProperty> propertyDictonary)
        {
            log.Info("Writing the nfc1 tag ...");
            try
            {
                _progressEvent.Invoke(this, 20);
                WriteContentPropertiesValues(tag, propertyDictonary);


                //check CRC for constant and frequency changing segments
                var crcIsCorrect = true;
                crcIsCorrect &= CrcValidator.CalculateAndWriteCrc(propertyDictonary, Allocation.Type.QUASI_CONSTANT);
                crcIsCorrect &= CrcValidator.CalculateAndWriteCrc(propertyDictonary, Allocation.Type.FREQUENTLY_CHANGING);

                tag.CrcIsCorrect = crcIsCorrect;

                _progressEvent.Invoke(this, 100);
                _lowLevelOperationsNfc1.WriteFinalBlock();
                log.Info("WriteTag done");
            }
            catch (Exception e)
            {
                log.Error(e);
                log.Info("Writing the tag error");
                throw;
            }
        }

        public void WriteContentPropertiesValues(Nfc1Tag tag, Dictionary<string, EcgProperty> propertyDictonary)
        {
            try
            {
                var progressStart = 20;
                // Spreads 80 points over the size of the property dictionary, not over the tag's
                // keys; with 3 properties each step is round(26.67) = 27.
                var progressUpdateDivider = (int) Math.Round(new decimal(80) / propertyDictonary.Count);
                // Only names already in tag.ContentPropertiesValues are written, and WriteProperty
                // takes the value from the EcgProperty rather than the number stored on the tag.
                foreach (var name in tag.ContentPropertiesValues.Keys)
                {
                    log.Info("Writing "+ name);
                    //if value not writable, skip writing
                    propertyDictonary.TryGetValue(name, out EcgProperty property);
                    if (!property.ReadOnly)
                    {
                        _lowLevelOperationsNfc1.WriteProperty(property);
                    }

                    //progress update
                    _progressEvent.Invoke(this, progressStart += progressUpdateDivider);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                log.Info("Writing the content properties values error");
                throw;
            }
        }
    }
}
