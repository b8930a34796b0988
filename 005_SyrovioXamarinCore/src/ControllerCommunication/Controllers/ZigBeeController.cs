/*
 * Represents one controller in a ZigBee network, addressed by ZIndex. It wraps four network
 * parameters created by the factory for that index: sync, name, description and group data. Name,
 * Description and both sync types forward to those parameter objects. Peripheral counts come from
 * group data. LoadPeripheralsAsync fetches group data itself, then rebuilds and refreshes the
 * peripheral list when the counts change or an update is forced.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using SQLite;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controllers
{
    public class ZigBeeController
    {
        #region Member

        private readonly IParameterFactory _parameterFactory;

        #endregion

        #region Public

        /// <summary>
        /// All four parameters are tied to the given zIndex. The sync types passed in are written
        /// into the new sync parameter, and it is then flagged as updated.
        /// </summary>
        public ZigBeeController(IParameterFactory parameterFactory,
            ControllerType type,
            byte zIndex,
            SynchType pbSynchType,
            SynchType pirSynchType)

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
            ControllerSynchParam.IsUpdated = true;
        }

        /// <summary>
        /// The raw parameter objects are kept out of SQLite and JSON; for JSON, their values still
        /// appear through the forwarding properties.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public ControllerSynch ControllerSynchParam { get; set; }

        [Ignore]
        [JsonIgnore]
        public ControllerDescription DescriptionParam { get; set; }

        [Ignore]
        [JsonIgnore]
        public ControllerName NameParam { get; set; }

        [Ignore]
        [JsonIgnore]
        public GroupData GroupDataParam { get; set; }

        public ControllerType Type { get; }

        public SynchType PbSynchType
        {
            get => ControllerSynchParam.PbSynchType;
            set => ControllerSynchParam.PbSynchType = value;
        }

        public SynchType PirSynchType
        {
            get => ControllerSynchParam.PirSynchType;
            set => ControllerSynchParam.PirSynchType = value;
        }

        public string Name
        {
            get => NameParam.Name;
            set => NameParam.Name = value;
        }

        public string Description
        {
            get => DescriptionParam.Description;
            set => DescriptionParam.Description = value;
        }

        public byte ZIndex { get; }

        /// <summary>
        /// Reflects whatever the group data parameter currently holds; the counts are meaningful
        /// only after it has been fetched.
        /// </summary>
        public int InputPeripherals => GroupDataParam.InputPeripherals;

        public int OutputPeripherals => GroupDataParam.OutputPeripherals;

        /// <summary>
        /// Cleared and refilled in place by LoadPeripheralsAsync, so callers holding this list see
        /// the rebuilt contents.
        /// </summary>
        public List<Controller.Peripheral> Peripherals { get; private set; } = new List<Controller.Peripheral>();

        /// <summary>
        /// With no force, the list is rebuilt only when input plus output counts differ from the
        /// current list size; if they match, existing peripherals are not refreshed. Example: 2
        /// inputs and 3 outputs create indices 0–1 and then 2–4 under the same ZIndex, and the five
        /// are updated one after another.
        /// </summary>
        public async Task LoadPeripheralsAsync(bool forceUpdate = false)
        {
            await GroupDataParam.GetAsync(forceUpdate);
            if (InputPeripherals + OutputPeripherals != Peripherals.Count || forceUpdate)
            {
                Peripherals.Clear();
                for (byte index = 0; index < InputPeripherals; index++)
                {
                    Peripherals.Add(new Controller.Peripheral(_parameterFactory, ZIndex, index));
                }
                for (byte index = (byte)InputPeripherals; index < InputPeripherals + OutputPeripherals; index++)
                {
                    Peripherals.Add(new Controller.Peripheral(_parameterFactory, ZIndex, index));
                }
                foreach (var peripheral in Peripherals)
                {
                    await peripheral.UpdateAsync(forceUpdate);
                }
            }
        }

        #endregion
    }
}
