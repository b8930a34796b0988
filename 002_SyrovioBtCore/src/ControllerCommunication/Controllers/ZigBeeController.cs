/*
 * Holds one controller's parameter objects, all selected by ZIndex, together with its list of
 * peripherals. The constructor builds the synch, description, name and group data parameters from
 * a factory, and the public properties read and write through them. LoadPeripheralsAsync first
 * fetches group data, then rebuilds the peripheral list from its input and output counts and
 * updates each peripheral.
 */
using Syrovio.Bt.Core.Models;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Bt.Core.ControllerCommunication.Controllers;

namespace Syrovio.Bt.Core.ControllerCommunication.Controllers
{
    public class ZigBeeController
    {
        #region Fields

        /// <summary>
        /// Kept after construction because LoadPeripheralsAsync uses it again to create each
        /// Peripheral.
        /// </summary>
        private readonly IParameterFactory _parameterFactory;
        #endregion

        #region Constructor
        public ZigBeeController(IParameterFactory parameterFactory, ControllerTypes type, byte zIndex, BleParameters.Network.SynchType pbSynchType, BleParameters.Network.SynchType pirSynchType)
        {
            _parameterFactory = parameterFactory;
            ZIndex = zIndex;
            ControllerSynchParam = parameterFactory.CreateControllerSynchParameter(ZIndex);
            DescriptionParam = parameterFactory.CreateControllerDescriptionParameter(ZIndex);
            NameParam = parameterFactory.CreateControllerNameParameter(ZIndex);
            GroupDataParam = _parameterFactory.CreateGroupDataParameter(ZIndex);

            Type = type;

            ControllerSynchParam.PirSynchType = pirSynchType;
            ControllerSynchParam.PbSynchType = pbSynchType;
            // Set once both synch types are written here. The PbSynchType and PirSynchType setters
            // below write to the same object but do not touch this flag.
            ControllerSynchParam.IsUpdated = true;
        }
        #endregion

        #region Properties
        #region Parameters
        /// <summary>
        /// The parameter objects are left out of SQLite columns and JSON output. Name and
        /// Description carry no such attributes and reach their values through these objects.
        /// </summary>
        [SQLite.Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public ControllerSynch ControllerSynchParam { get; set; }

        [SQLite.Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public ControllerDescription DescriptionParam { get; set; }

        [SQLite.Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public ControllerName NameParam { get; set; }

        [SQLite.Ignore]
        [Newtonsoft.Json.JsonIgnore]
        public GroupData GroupDataParam { get; set; }
        #endregion

        public ControllerTypes Type { get; }

        public SynchType PbSynchType
        {
            get { return ControllerSynchParam.PbSynchType; }
            set { ControllerSynchParam.PbSynchType = value; }
        }

        public SynchType PirSynchType
        {
            get { return ControllerSynchParam.PirSynchType; }
            set { ControllerSynchParam.PirSynchType = value; }
        }

        public string Name
        {
            get { return NameParam.Name; }
            set { NameParam.Name = value; }
        }

        public string Description
        {
            get { return DescriptionParam.Description; }
            set { DescriptionParam.Description = value; }
        }

        public byte ZIndex { get; }

        public int InputPeripherals => GroupDataParam.InputPeripherals;

        public int OutputPeripherals => GroupDataParam.OutputPeripherals;

        public List<Peripheral> Peripherals { get; private set; } = new List<Peripheral>();
        #endregion

        public async Task LoadPeripheralsAsync(bool forceUpdate = false)
        {
            await GroupDataParam.GetAsync(forceUpdate);

            // Rebuilds only when the fetched counts differ from the current list size or a refresh
            // is forced. Otherwise the existing peripherals and their data are kept.
            if (InputPeripherals + OutputPeripherals != Peripherals.Count || forceUpdate)
            {
                Peripherals.Clear();
                for (byte i = 0; i < InputPeripherals; i++)
                {
                    Peripherals.Add(new Peripheral(_parameterFactory, ZIndex, i));
                }

                // Output indices continue after the inputs. With 2 inputs and 3 outputs, the first
                // loop adds 0 and 1, and this loop adds 2, 3 and 4, giving five peripherals.
                for (byte i = (byte)InputPeripherals; i < InputPeripherals + OutputPeripherals; i++)
                {
                    Peripherals.Add(new Peripheral(_parameterFactory, ZIndex, i));
                }

                // Peripherals are updated one at a time, each awaited before the next, and each
                // receives the same force flag.
                foreach (var peripheral in Peripherals)
                {
                    await peripheral.UpdateAsync(forceUpdate);
                }
            }
        }
    }
}
