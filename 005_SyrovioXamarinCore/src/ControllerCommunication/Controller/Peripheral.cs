using Newtonsoft.Json;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network;
using Plugin.Settings.Abstractions;
using SQLite;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
    public class Peripheral
    {
        public Peripheral(IParameterFactory parameterFactory, byte zIndex, byte gIndex)
        {
            ZIndex = zIndex;
            GIndex = gIndex;
            PeripheralNameParam = parameterFactory.CreatePeripheralNameParameter(ZIndex, GIndex);
            PeripheralInfoParam = parameterFactory.CreatePeripheralInfoParameter(ZIndex, GIndex);
            PeripheralDataParam = parameterFactory.CreatePeripheralDataParameter(ZIndex, GIndex);
            PeripheralModelIdParam = parameterFactory.CreatePeripheralModelIdParameter(ZIndex, GIndex);
        }

        [Ignore, JsonIgnore]
        public PeripheralName PeripheralNameParam { get; set; }

        /// <summary>
        /// Get or Set the name of the peripheral
        /// </summary>
        public string Name
        {
            get { return PeripheralNameParam.Name; }
            set { PeripheralNameParam.Name = value; }
        }

        [Ignore, JsonIgnore]
        public PeripheralInfo PeripheralInfoParam { get; set; }

        [Ignore, JsonIgnore]
        public PeripheralData PeripheralDataParam { get; set; }

        /// <summary>
        /// Get the model id of the peripheral
        /// </summary>
        public byte[] ModelId => PeripheralModelIdParam.ModelId;

        [Ignore, JsonIgnore]
        public PeripheralModelId PeripheralModelIdParam { get; set; }

        /// <summary>
        /// Get the vendor of the peripheral
        /// </summary>
        public byte[] Vendor => PeripheralDataParam.Vendor;

        /// <summary>
        /// Get the mac address of the peripheral
        /// </summary>
        public byte[] MacAddress => PeripheralDataParam.MacAddress;

        /// <summary>
        /// Get the node id of the peripheral
        /// </summary>
        public uint NodeId => PeripheralDataParam.NodeId;

        /// <summary>
        /// Get if the peripheral is an input peripheral
        /// </summary>
        public bool IsInput => PeripheralInfoParam.IsInput;

        /// <summary>
        /// Get if the peripheral is sleepy (energy saving)
        /// </summary>
        public bool IsSleepy => PeripheralInfoParam.IsSleepy;
 
        /// <summary>
        /// Get if the peripheral is connected wired (not battery operated)
        /// </summary>
        public bool IsWired => PeripheralInfoParam.IsWired;

        /// <summary>
        /// Get the connection type (secure vs non-secure)
        /// </summary>
        public PeripheralConnectionType PeripheralConnectionType => PeripheralInfoParam.PeripheralConnectionType;

        /// <summary>
        /// Get the type of the peripheral (master, slave, master/slave)
        /// </summary>
        public PeripheralType Type => PeripheralInfoParam.Type;

        /// <summary>
        /// Get the z-index
        /// </summary>
        public byte ZIndex { get; }

        /// <summary>
        /// Get the g-index
        /// </summary>
        public byte GIndex { get; }

        /// <summary>
        /// Updates all Peripheral Parameters
        /// </summary>
        public async Task UpdateAsync(bool forceUpdate = false)
        {
            await PeripheralDataParam.GetAsync(forceUpdate);
            await PeripheralInfoParam.GetAsync(forceUpdate);
            await PeripheralModelIdParam.GetAsync(forceUpdate);
        }
    }
}
