using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Syrovio.Bt.Core.ControllerCommunication.Controllers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    /// <summary>
    /// A ZigBee Network.
    /// </summary>
    public class Network
    {
        #region Fields
        private readonly IParameterFactory _parameterFactory;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Network"/> class.
        /// </summary>
        /// <param name="parameterFactory">The parameter factory.</param>
        public Network(IParameterFactory parameterFactory)
        {
            _parameterFactory = parameterFactory;

            NetworkIdParam = parameterFactory.CreateParameter<string>(NetworkPropertyIds.NetworkId);
            NameParam = parameterFactory.CreateParameter<string>(NetworkPropertyIds.NetworkName);
            DescriptionParam = parameterFactory.CreateParameter<string>(NetworkPropertyIds.NetworkDescription);
            NetworkPasswordParam = parameterFactory.CreateParameter<string>(NetworkPropertyIds.NetworkPassword);
            NetworkDataParam = parameterFactory.CreateNetworkDataParameter();
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the gateway network identifier. The network id must be unique.
        /// </summary>
        /// <value>
        /// The network identifier.
        /// </value>
        [Ignore, JsonIgnore]
        public PcsParameter<string> NetworkIdParam { get; set; }

        [Ignore, JsonIgnore]
        public PcsParameter<string> NetworkPasswordParam { get; set; }

        [Ignore, JsonIgnore]
        public PcsParameter<string> DescriptionParam { get; set; }

        [Ignore, JsonIgnore]
        public PcsParameter<string> NameParam { get; set; }

        [Ignore, JsonIgnore]
        public NetworkData NetworkDataParam { get; set; }

        /// <summary>
        /// Id of network.
        /// </summary>
        public string NetworkId
        {
            get { return NetworkIdParam.Value; }
            set { NetworkIdParam.Value = value; }
        }

        /// <summary>
        /// Gets the data version.
        /// </summary>
        /// <value>
        /// The data version.
        /// </value>
        public int DataVersion => NetworkDataParam.DataVersion;

        /// <summary>
        /// Gets the number of controllers in the network.
        /// </summary>
        /// <value>
        /// The number of controllers.
        /// </value>
        public int NumberOfControllers => NetworkDataParam.NumberOfControllers;

        /// <summary>
        /// Gets a value indicating whether this instance is open for connection.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is open for connection; otherwise, <c>false</c>.
        /// </value>
        public bool IsOpenForConnection => NetworkDataParam.IsOpenForConnection;

        public ulong Epid => NetworkDataParam.Epid;

        public ulong RfChannel => NetworkDataParam.RfChannel;

        public int Panid => NetworkDataParam.Panid;

        /// <summary>
        /// Gets the network password.
        /// </summary>
        /// <value>
        /// The network password.
        /// </value>
        public string NetworkPassword
        {
            get { return NetworkPasswordParam.Value; }
            set { NetworkPasswordParam.Value = value; }
        }

        /// <summary>
        /// Gets the name of the network.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return NameParam.Value; }
            set { NameParam.Value = value; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get { return DescriptionParam.Value; }
            set { DescriptionParam.Value = value; }
        }

        /// <summary>
        /// All controllers in the network.
        /// </summary>
        public List<ZigBeeController> Controllers { get; set; } = new List<ZigBeeController>();
        #endregion Properties

        #region Methods

        /// <summary>
        /// Loads the controllers.
        /// </summary>
        /// <param name="forceUpdate">if set to <c>true</c> [force update].</param>
        /// <returns></returns>
        public async Task LoadControllersAsync(bool forceUpdate = false)
        {
            Controllers.Clear();

            for (byte i = 0; i < NumberOfControllers; i += 8)
            {
                ControllersList controllersListParam = _parameterFactory.CreateControllersListParameter(i);
                await controllersListParam.GetAsync(forceUpdate);

                for (int j = 0; j < 8; j++)
                {
                    ControllerTypes type = controllersListParam.GetControllerType(j);

                    if (type == ControllerTypes.Unknown)
                    {
                        break;
                    }

                    var controller = new ZigBeeController(_parameterFactory, type, (byte)(i + j), controllersListParam.GetPbSynchType(j), controllersListParam.GetPirSynchType(j));

                    Controllers.Add(controller);
                }
            }
        }

        /// <summary>
        /// Loads the network information.
        /// </summary>
        /// <param name="forceUpdate">if set to <c>true</c> [force update].</param>
        /// <returns></returns>
        public async Task LoadNetworkInfoAsync(bool forceUpdate = false)
        {
            await NetworkDataParam.GetAsync(forceUpdate);

            // only load additional data if there is at least one controller in the network
            if (NetworkDataParam.NumberOfControllers != 0)
            {
                await NameParam.GetAsync(forceUpdate);
                await DescriptionParam.GetAsync(forceUpdate);
                await NetworkPasswordParam.GetAsync(forceUpdate);
                await NetworkIdParam.GetAsync(forceUpdate);

                await LoadControllersAsync(forceUpdate);

                foreach (ZigBeeController controller in Controllers)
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
        /// Loads the network state information.
        /// </summary>
        /// <param name="forceUpdate">if set to <c>true</c> [force update].</param>
        /// <returns></returns>
        public async Task LoadStateInfoAsync(bool forceUpdate = false)
        {
            await NetworkDataParam.GetAsync(forceUpdate);
        }
        #endregion Methods
    }
}
