/*
 * Decodes the single status byte a controller advertises into named flags. Bits 0 to 5 are read as
 * booleans and bit 6 as a DALI mode number. Each mask member is 1 shifted by the same-named bit
 * index, so the two enums describe the same layout. ToString joins the set flags into one readable
 * line.
 */
using System;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication
{
    public class AdvertisingStatesOfController
    {
        public bool IsFactoryNew => (_states & (byte)ControllerInfoStateMask.FactoryNew) != 0;
        /// <summary>
        /// Defined as the inverse of bit 0, so exactly one of FactoryNew and Programmed is true for
        /// any byte.
        /// </summary>
        public bool IsProgrammed => !IsFactoryNew;
        public bool HasAdminPassword => (_states & (byte)ControllerInfoStateMask.AdminPassword) != 0;
        public bool HasUserPassword => (_states & (byte)ControllerInfoStateMask.UserPassword) != 0;
        public bool IsGroupingEnabled => (_states & (byte)ControllerInfoStateMask.GroupingEnabled) != 0;
        public bool IsFreeAccessLocked=> (_states & (byte)ControllerInfoStateMask.FreeAccessLocked) != 0;
        public bool IsRtcConfigured => (_states & (byte)ControllerInfoStateMask.RtcConfigured) != 0;

        /// <summary>
        /// Bit 6 selects the mode: set gives 2, clear gives 1. For example, 0x40 yields 2 and 0x01
        /// yields 1. No property reads bit 7.
        /// </summary>
        public byte DaliMode => BitUtils.IsBitSet(_states, (byte) ControllerInfoStateBitIndex.DaliMode) ? (byte)2 : (byte) 1;

        private readonly byte _states;

        /// <summary>
        /// The default 0x01 sets only bit 0, so a state built without arguments reports
        /// factory-new, no passwords and DALI mode 1.
        /// </summary>
        public AdvertisingStatesOfController(byte states = 0x01)
        {
            _states = states;
        }

        [Flags]
        public enum ControllerInfoStateMask: byte
        {
            FactoryNew = (1 << (int)ControllerInfoStateBitIndex.FactoryNew),
            AdminPassword = (1 << (int)ControllerInfoStateBitIndex.AdminPassword),
            UserPassword = (1 << (int)ControllerInfoStateBitIndex.UserPassword),
            GroupingEnabled = (1 << (int)ControllerInfoStateBitIndex.GroupingEnabled),
            FreeAccessLocked = (1 << (int)ControllerInfoStateBitIndex.FreeAccessLocked),
            RtcConfigured = (1 << (int)ControllerInfoStateBitIndex.RtcConfigured),
            DaliMode = (1 << (int)ControllerInfoStateBitIndex.DaliMode),
        }

        public enum ControllerInfoStateBitIndex: byte
        {
            FactoryNew = 0,
            AdminPassword = 1,
            UserPassword = 2,
            GroupingEnabled = 3,
            FreeAccessLocked = 4,
            RtcConfigured = 5,
            DaliMode = 6
        }

        /// <summary>
        /// Exactly one of FactoryNew and Programmed starts the string, and DaliMode is appended
        /// last; for 0x06 the result is "Programmed, Admin Pwd, User Pwd, DaliMode 1".
        /// </summary>
        public override string ToString()
        {
            var value = "";
            if (IsFactoryNew)
                value += "FactoryNew, ";
            if (IsProgrammed)
                value += "Programmed, ";
            if (HasAdminPassword)
                value += "Admin Pwd, ";
            if (HasUserPassword)
                value += "User Pwd, ";
            if (IsGroupingEnabled)
                value += "Group, ";
            if (IsFreeAccessLocked)
                value += "FreeAccessLocked, ";
            if (IsRtcConfigured)
                value += "Rtc Sync, ";
            value += $"DaliMode {DaliMode}";

            // TrimEnd treats ", " as a set of characters and strips any run of trailing commas and
            // spaces.
            return value.TrimEnd(", ".ToCharArray());
        }
    }
}
