/*
 * Programs and refreshes memory banks on an NFC2 tag, using the control registers Urr, Prr and Mlr
 * as a handshake with the ECG when its status register reports it on. Online programming waits
 * until all three registers are zero and writes a random challenge to Mlr, waiting for challenge +
 * 0x7F. It then writes the banks, sets one Prr bit per bank, waits for Mlr = 0 and retries once
 * the banks whose bits remain. Offline programming writes the banks and ORs their bits into the
 * existing Prr. The _progress field is shared across these steps and moves toward 90 before 100 is
 * reported.
 */
using System;
using Syrovio.TFTBackend.BaseTypes.Exceptions;
using Syrovio.TFTBackend.log4net;
using Syrovio.TFTBackend.Nfc2.Tag.Services.Contracts;
using Syrovio.TFTBackend.Nfc2.TagStructures;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.Exceptions;

namespace Syrovio.TFTBackend.Nfc2.Tag.Operations
{
    public class TagEcgOperations
    {
        INfcReader _reader;
        ICurrentTimeService _timeService;
        IGetRandomByteService _randomByteService;
        LowLevelOperations _lowLevelOperations;
        EventHandler<int> _progressEvent;
        int _progress;

        /// <summary>
        /// Poll limits in milliseconds for PollControlRegisters.
        /// </summary>
        const int ShortTimeout = 5000;
        const int LongTimeout = 9000;

        /// <summary>
        /// When set, WriteMemoryBanks uses WriteMemoryBankWithCrc with CRC 0. It is cleared after
        /// the first online pass and whenever ProgramMemoryBanks fails.
        /// </summary>
        public bool ForceProgrammingWithOneTimeCrcError { get; set; }

        public TagEcgOperations(INfcReader reader, EventHandler<int> progressEvent, int firstProgress, ICurrentTimeService timeService, IGetRandomByteService randomByteService)
        {
            _reader = reader;
            _timeService = timeService;
            _randomByteService = randomByteService;
            _lowLevelOperations = new LowLevelOperations(reader);
            _progressEvent = progressEvent;
            _progress = firstProgress;
        }

        /// <summary>
        /// When the ECG is on, it is first asked through Urr to refresh the requested banks; the
        /// banks are then read from the tag in either case. Failures are logged and rethrown.
        /// </summary>
        public void UpdateMemoryBanks(Nfc2Tag tag, int[] memoryBankIndices)
        {
            try
            {
                log.Info("UpdateMemoryBanks");
                if (IsEcgOnline(tag))
                {
                    ForceMemoryBankUpdates(tag, GetUpdateBitField(memoryBankIndices));
                }
                foreach (var index in memoryBankIndices)
                {
                    _lowLevelOperations.ReadMemoryBank(tag, index);
                }
                log.Info("UpdateMemoryBanks done");
            }
            catch (Exception ex)
            {
                log.Error("Updating memory bank request failed.");
                log.Error(ex);
                throw;
            }
        }

        public void ProgramMemoryBanks(Nfc2Tag tag, int[] memoryBankIndices)
        {
            try
            {
                log.Info("ProgramMemoryBanks");
                _progressEvent(this, _progress);
                if (IsEcgOnline(tag))
                    OnlineProgramming(tag, memoryBankIndices);
                else
                    OfflineProgramming(tag, memoryBankIndices);
                _progressEvent(this, 100);
                log.Info("ProgramMemoryBanks done");
            }
            catch (RFPasswordFailedException rpEx)
            {
                ForceProgrammingWithOneTimeCrcError = false;
                log.Error("Present rf password request failed.");
                log.Error(rpEx);
                throw rpEx;
            }
            catch (Exception ex)
            {
                ForceProgrammingWithOneTimeCrcError = false;
                log.Error("Programming memory bank request failed.");
                log.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// ORing with the initial Prr keeps bits that were already pending.
        /// </summary>
        void OfflineProgramming(Nfc2Tag tag, int[] memoryBankIndices)
        {
            uint initialPrr = ReadPrrRegister(tag);
            _progressEvent(this, _progress += 10);
            WriteMemoryBanks(tag, memoryBankIndices);
            _progressEvent(this, 90);
            SetPrrBitmask(tag, memoryBankIndices, initialPrr);
        }

        uint ReadPrrRegister(Nfc2Tag tag)
        {
            _lowLevelOperations.ReadControlRegister(tag);
            if (!tag.ControlRegister.CrcIsCorrect)
                throw new NfcReaderException("Error reading control registers");
            return tag.ControlRegister.Prr;
        }

        void OnlineProgramming(Nfc2Tag tag, int[] memoryBankIndices)
        {
            WaitUntilReadyForDataTransfer(tag);
            _progressEvent(this, _progress += 5);
            DoOnlineProgramming(tag, memoryBankIndices);
            // Cleared here so the retry pass writes real CRCs.
            ForceProgrammingWithOneTimeCrcError = false; // only once per programming
            _progressEvent(this, 90);
            RepeatProgrammingInCaseOfError(tag);
        }

        void DoOnlineProgramming(Nfc2Tag tag, int[] memoryBankIndices)
        {
            WaitForProgrammingPermission(tag);
            _progressEvent(this, _progress += 5);
            WriteMemoryBanks(tag, memoryBankIndices);
            // Prr is set to exactly these banks' bits; on the first pass it has just been seen at
            // zero.
            SetPrrBitmask(tag, memoryBankIndices, 0);
            WaitForEndOfProgrammingMemoryBanks(tag, 9000);
        }

        /// <summary>
        /// Relies on the control register values left by the last poll. Bits still set in Prr name
        /// the banks that were not programmed, e.g. 0x0012 retries banks 1 and 4. There is only one
        /// retry; if bits remain, the status register is refreshed and the remaining Prr is
        /// reported in the exception.
        /// </summary>
        void RepeatProgrammingInCaseOfError(Nfc2Tag tag)
        {
            // Sometimes the ECG 2.0 does not program a block correctly and still sends an ACK. Therefore we repeat the programming for all blocks which haven't been programmed correctly.
            if (tag.ControlRegister.Prr != 0)
            {
                int[] failedIndices = GetMemoryIndicesFromBitMask(tag.ControlRegister.Prr);
                DoOnlineProgramming(tag, failedIndices);
            }

            if (tag.ControlRegister.Prr != 0)
            {
                _lowLevelOperations.ReadStatusRegister(tag);
                throw new NfcReaderException($"Error programming memory banks. Prr: 0x{tag.ControlRegister.Prr:X4}");
            }
        }

        void WriteMemoryBanks(Nfc2Tag tag, int[] memoryBankIndices)
        {
            log.Info("Write memory banks.");
            if (memoryBankIndices.Length > 0)
            {
                // Spreads the range up to 90 evenly: from 20 with 3 banks, each step is
                // round(70/3) = 23, ending at 89. Math.Round on decimal rounds halves to even.
                int stepPrecentage = (int)Math.Round(new decimal(90 - _progress) / memoryBankIndices.Length);
                foreach (var index in memoryBankIndices)
                {
                    if (ForceProgrammingWithOneTimeCrcError)
                        _lowLevelOperations.WriteMemoryBankWithCrc(tag, index, 0);
                    else
                        _lowLevelOperations.WriteMemoryBank(tag, index);
                    _progressEvent(this, _progress += stepPrecentage);
                }
            }
            else
            {
                // With no banks, progress jumps straight to 90.
                _progress = 90;
                _progressEvent(this, _progress);
            }
        }

        void SetPrrBitmask(Nfc2Tag tag, int[] memoryBankIndices, uint initialPrr)
        {
            uint bitField = GetUpdateBitField(memoryBankIndices);
            log.Info($"Write memory banks bit mask to PRR. Memory bank bit field = 0x{bitField:X8}");
            tag.ControlRegister.Prr = initialPrr | bitField;
            _lowLevelOperations.WriteControlRegister(tag);
        }

        void WaitForEndOfProgrammingMemoryBanks(Nfc2Tag tag, int timeout)
        {
            log.Info("Poll for end of programming (MLR = 0)");
            if (!PollControlRegisters(tag, reg => reg.Mlr == 0, timeout))
            {
                throw new TimeoutException("Timeout waiting for Mlr = 0");
            }
        }

        /// <summary>
        /// A bad status register CRC throws rather than returning false, so an unreadable ECG state
        /// is never treated as offline.
        /// </summary>
        bool IsEcgOnline(Nfc2Tag tag)
        {
            _lowLevelOperations.ReadStatusRegister(tag);
            if (!tag.StatusRegister.CrcIsCorrect)
                throw new NfcReaderException("Read Status register failed.");
            return (tag.StatusRegister.Ecg == StatusRegister.EcgAccess.EcgOn);
        }

        /// <summary>
        /// Sets bit i for bank index i, e.g. {0, 2, 5} gives 0x25; indices must lie in 0 to 31
        /// because an int shift count wraps modulo 32.
        /// </summary>
        uint GetUpdateBitField(int[] memoryBankIndices)
        {
            uint updateBitmask = 0;
            foreach (var index in memoryBankIndices)
            {
                updateBitmask |= (uint)(1 << index);
            }
            return updateBitmask;
        }

        /// <summary>
        /// Inverse of GetUpdateBitField, returning indices in ascending order: 0x25 gives {0, 2,
        /// 5}.
        /// </summary>
        int[] GetMemoryIndicesFromBitMask(uint bitMask)
        {
            var indices = new System.Collections.Generic.List<int>(32);
            for (var bitIndex = 0; bitIndex < 32; bitIndex++)
            {
                if (((bitMask & 0x01) == 0x01))
                    indices.Add(bitIndex);
                bitMask >>= 1;
            }
            return indices.ToArray();
        }

        /// <summary>
        /// First waits up to ShortTimeout for any earlier request to finish. It then writes the
        /// requested bits into Urr and waits up to LongTimeout for Urr to return to zero, which
        /// marks the refresh as done.
        /// </summary>
        void ForceMemoryBankUpdates(Nfc2Tag tag, uint memoryBanks)
        {
            log.Info($"Request memory bank updates. Memory bank bit field = 0x{memoryBanks:X8}");

            // wait until Urr = 0
            log.Info("Wait for Urr = 0");
            if (!PollControlRegisters(tag, (register) => register.Urr == 0,
                ShortTimeout))
            {
                throw new TimeoutException("Timeout waiting for Urr = 0");
            }

            // write Urr
            log.Info("Write Urr with the bits set for the requested memory banks");
            tag.ControlRegister.Urr = memoryBanks;
            _lowLevelOperations.WriteControlRegister(tag);

            // wait until Urr = 0
            log.Info("Wait for Urr = 0 after MCU update");
            if (!PollControlRegisters(tag, (register) => register.Urr == 0,
                LongTimeout))
            {
                throw new TimeoutException("Timeout waiting for Urr = 0 after MCU update");
            }

            log.Info("Update request succesful");
        }

        void WaitUntilReadyForDataTransfer(Nfc2Tag tag)
        {
            log.Info("Wait for Prr = Urr = Mlr = 0");
            if (!PollControlRegisters(tag, (register) => register.Urr == 0 && register.Prr == 0 && register.Mlr == 0,
                ShortTimeout))
            {
                throw new TimeoutException("Timeout waiting for Prr = Urr = Mlr = 0");
            }
        }

        void WaitForProgrammingPermission(Nfc2Tag tag)
        {
            log.Info("Request write memory bank permission. ");
            byte challenge = GetChallengeValue();
            // write random value to Mlr.
            log.Info($"Write random to MLR = {challenge:X2}");
            tag.ControlRegister.Mlr = challenge;
            _lowLevelOperations.WriteControlRegister(tag);

            // wait until MLR = challenge + 0x7F
            byte expectedReturnChallenge = (byte)(challenge + 0x7F);
            log.Info($"Wait for MLR = {expectedReturnChallenge:X2}");
            if (!PollControlRegisters(tag, (register) => register.Mlr == (expectedReturnChallenge),
                ShortTimeout))
            {
                throw new TimeoutException($"Timeout waiting for Mlr = {expectedReturnChallenge:X2}");
            }

            log.Info("Write memory bank permission granted.");
        }

        /// <summary>
        /// 0x81 is skipped because 0x81 + 0x7F wraps to 0x00, the idle Mlr value, so the reply
        /// could not be told apart from no reply; 0x81 becomes 0x82, which expects 0x01.
        /// </summary>
        byte GetChallengeValue()
        {
            var challenge = _randomByteService.GetRandomByte();
            if (challenge == 0x81) challenge++;
            return challenge;
        }

        /// <summary>
        /// Reads the control register at least once, then repeatedly with no pause, until a read
        /// with a correct CRC satisfies endCondition (true) or timeout milliseconds have passed
        /// (false). Reads with a bad CRC are simply retried; exceptions from the read propagate.
        /// </summary>
        bool PollControlRegisters(Nfc2Tag tag, Func<ControlRegister, bool> endCondition, int timeout)
        {
            var startTime = _timeService.GetCurrentTime();
            do
            {
                _lowLevelOperations.ReadControlRegister(tag);
                if (tag.ControlRegister.CrcIsCorrect && endCondition(tag.ControlRegister))
                    return true;
            } while ((_timeService.GetCurrentTime() - startTime).TotalMilliseconds < timeout);

            return false;
        }

        static readonly ILog log = LogManager.GetLogger();
    }
}
