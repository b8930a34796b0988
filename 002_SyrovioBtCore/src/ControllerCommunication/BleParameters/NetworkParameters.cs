/*
 * Names the positions and values used in network topic records: layouts for controller,
 * peripheral, group and join data, plus value enums for sync modes, node types and results. Where
 * explicit values skip ahead, the gap is the room left for the earlier field. Several enums hold
 * two layouts that each restart at 0.
 */
using System;


namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    namespace Network
    {
        public enum ControllerSynchIndexes
        {
            ZIndex = 0,
            SynchType,
        }

        public enum SynchType
        {
            NoSynch = 0,
            FullySynched = 1,
            OnlySend = 2,
            OnlyListen = 3,
        }

        /// <summary>
        /// Bits combine: PirSend | PbListen is 1 + 8 = 9, and all four together give 15.
        /// </summary>
        [Flags]
        public enum SynchFlags : byte
        {
            None = 0,
            PirSend = 1 << 0,
            PirListen = 1 << 1,
            PbSend = 1 << 2,
            PbListen = 1 << 3
        }

        public enum ControllersDataBlockIndexes
        {
            BlockIndex = 0,
            Type,
            SynchOptions,
        }

        public enum ControllerDescriptionIndexes
        {
            ZIndex = 0,
            Data,
        }

        public enum ControllerNameIndexes
        {
            ZIndex = 0,
            Data,
        }

        /// <summary>
        /// Panid spans 2–3 and Epid 4–11, eight positions, then NumberControllers 12, MyZIndex 13
        /// and DataVersion 14.
        /// </summary>
        public enum NetworkDataIndexes
        {
            ZoneStatus = 0,
            RfChannel,
            Panid,
            Epid = 4,
            NumberControllers = 12,
            MyZIndex,
            DataVersion,
        }

        public enum PeripheralInfoIndexes
        {
            Type = 0,
            Name,
        }
        
        /// <summary>
        /// NodeId takes 0–1 and MacAddress 2–7, six positions, before Version 8 and Vendor 9.
        /// </summary>
        public enum PeripheralDataIndexes
        {
            NodeId = 0,
            MacAddress = 2,
            Version = 8,
            Vendor,
        }

        public enum PeripheralIdIndexes
        {
            ModelId = 0,
        }

        public enum PeripheralNameIndexes
        {
            ZIndex = 0,
            GIndex,
            Name,
        }

        public enum PeripheralGenericDataIndexes
        {
            ZIndex = 0,
            GIndex,
        }

        public enum GroupMetaDataIndexes
        {
            ZIndex = 0,
            InputPeripherals,
            OutputPeripherals,
        }

        /// <summary>
        /// Example: a wired, battery-operated input is 1 | 2 | 4 = 7, and 0 is a wireless,
        /// permanently powered output.
        /// </summary>
        [Flags]
        public enum PeripheralTypeBit : byte
        {
            None = 0,
            /// <summary>
            /// 0: wireless / 1: wired
            /// </summary>
            Wired = 1 << 0,
            /// <summary>
            /// 0: output / 1: input
            /// </summary>
            Input = 1 << 1,
            /// <summary>
            /// 0: permanently powered / 1: battery operated (sleepy device)
            /// </summary>                                     
            Sleepy = 1 << 2,
        }

        /// <summary>
        /// Wireless 0 and Wired 1 equal the state of the Wired bit in PeripheralTypeBit.
        /// </summary>
        public enum PeripheralConnectionType
        {
            Wireless,
            Wired,
        }

        /// <summary>
        /// Two layouts restart at 0, State/Name and RfChannel/Panid; State and RfChannel are one
        /// value, so pick members by layout, not by value.
        /// </summary>
        public enum CreateNetworkIndexes
        {
            State = 0,
            Name,
            RfChannel=0,
            Panid
        }

        public enum NodeType
        {
            Peripheral,
            Controller
        }
        public enum EventType
        {
            Leave,
            Join
        }

        /// <summary>
        /// The member EventType is position 2; the separate EventType enum gives Leave 0 and Join
        /// 1.
        /// </summary>
        public enum NetworkNodesChangedIndexes
        {
            ZIndex = 0,
            GIndex,
            EventType
        }
        public enum JoiningNetworkIndexes
        {
            RfChannel = 0,
            Panid,
            Result = 0,
        }

        public enum JoiningStateIndexes
        {
            Period = 0,
            Type,
            RfChannel = 0,
            Panid,
        }


        public enum JoiningNetworkNodeResult
        {
            NotJoined,
            Joined,
            Error,
        }

        /// <summary>
        /// Result shares 0 with ZIndex; RemoveNodeResult names only Ok = 0, so any other result
        /// value has no name.
        /// </summary>
        public enum RemoveNodeIndexes
        {
            ZIndex = 0,
            GIndex,
            Result = 0,
        }

        public enum RemoveNodeResult
        {
            Ok =0,
        }
    }
}
