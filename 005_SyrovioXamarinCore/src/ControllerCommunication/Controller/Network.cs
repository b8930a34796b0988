using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Xamarin.Core.ControllerCommunication.Controllers;
using Plugin.Settings.Abstractions;
using SQLite;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
    public class Network
    {
        private readonly IParameterFactory _parameterFactory;

        public List<ZigBeeController> Controllers { get; set; } = new List<ZigBeeController>();

        /// <summary>
        /// Network constructor
        /// </summary>
        /// <param name="parameterFactory"></param>
        public Network(IParameterFactory parameterFactory)
        {
            this._parameterFactory = parameterFactory;
            NetworkIdParam = parameterFactory.CreateParameter<string>(NetworkPropertyIds.NetworkId);
            NameParam = parameterFactory.CreateParameter<string>(NetworkPropertyIds.NetworkName);
            DescriptionParam =
                parameterFactory.CreateParameter<string>(NetworkPropertyIds.NetworkDescription);
            NetworkPasswordParam =
                parameterFactory.CreateParameter<string>(NetworkPropertyIds.NetworkPassword);
            
            NetworkDataParam = parameterFactory.CreateNetworkDataParameter();
        }

        [Ignore, JsonIgnore]
        public PcsParameter<string> NetworkIdParam { get; set; }

        /// <summary>
        /// Get or Set the network id
        /// </summary>
        public string NetworkId
        {
            get { return NetworkIdParam.Value; }
            set { NetworkIdParam.Value = value; }
        }

        [Ignore, JsonIgnore]
        public NetworkData NetworkDataParam { get; set; }

        /// <summary>
        /// Get the data version of the network data
        /// </summary>
        public int DataVersion => NetworkDataParam.DataVersion;

        /// <summary>
        /// Get the number of controllers in the network
        /// </summary>
        public int NumberOfControllers => NetworkDataParam.NumberOfControllers;

        /// <summary>
        /// Indicates whether the network is open to join new peripherals
        /// </summary>
        public bool IsOpenForConnection => NetworkDataParam.IsOpenForConnection;

        /// <summary>
        /// Get the extended pan id
        /// </summary>
        public ulong Epid => NetworkDataParam.Epid;

        /// <summary>
        /// Get the rf channel
        /// </summary>
        public ulong RfChannel => NetworkDataParam.RfChannel;

        /// <summary>
        /// Get the pan id
        /// </summary>
        public int Panid => NetworkDataParam.Panid;

        [Ignore, JsonIgnore]
        public PcsParameter<string> NetworkPasswordParam { get; set; }

        /// <summary>
        /// Get or Set the network password
        /// </summary>
        public string NetworkPassword
        {
            get { return NetworkPasswordParam.Value; }
            set { NetworkPasswordParam.Value = value; }
        }

        [Ignore, JsonIgnore]
        public PcsParameter<string> NameParam { get; set; }

        /// <summary>
        /// Get or Set the network name
        /// </summary>
        public string Name
        {
            get { return NameParam.Value; }
            set { NameParam.Value = value; }
        }

        [Ignore, JsonIgnore]
        public PcsParameter<string> DescriptionParam { get; set; }

        /// <summary>
        /// Get or Set the network description
        /// </summary>
        public string Description
        {
            get { return DescriptionParam.Value; }
            set { DescriptionParam.Value = value; }
        }

        /// <summary>
        /// Load all controllers from the network
        /// </summary>
        /// <returns></returns>
        public async Task LoadControllersAsync(bool forceUpdate = false)
        {
            Controllers.Clear();

            for (byte i = 0; i < NumberOfControllers; i += 8)
            {
                var controllersListParam = _parameterFactory.CreateControllersListParameter(i);
                await controllersListParam.GetAsync(forceUpdate);

                for (var j = 0; j < 8; j++)
                {
                    var controllerType = controllersListParam.GetControllerType(j);

                    if (controllerType == ControllerType.Invalid) break;

                    Controllers.Add(new ZigBeeController(_parameterFactory, 
                        controllerType, 
                        (byte)(i + j),
                        controllersListParam.GetPbSynchType(j),
                        controllersListParam.GetPirSynchType(j)));

                }
            }
        }

        /// <summary>
        /// Load the network infos
        /// </summary>
        /// <returns></returns>
        public async Task LoadNetworkInfoAsync(bool forceUpdate = false)
        {
            var oldVersion = DataVersion;

            await NetworkDataParam.GetAsync(forceUpdate);

            var newVersion = DataVersion;

            if (NetworkDataParam.NumberOfControllers != 0)
            {
                await NameParam.GetAsync(forceUpdate);
                await DescriptionParam.GetAsync(forceUpdate);
                await NetworkPasswordParam.GetAsync(forceUpdate);
                await NetworkIdParam.GetAsync(forceUpdate);
                await LoadControllersAsync(forceUpdate);

                foreach (var controller in Controllers)
                {
                    await controller.NameParam.GetAsync(forceUpdate);
                }
            }
            else
            {
                Controllers.Clear();
            }
        }

        /// <summary>
        /// Load the state infos
        /// </summary>
        /// <returns></returns>
        public async Task LoadStateInfoAsync(bool forceUpdate = false)
        {
            await NetworkDataParam.GetAsync(forceUpdate);
        }
    }
}
