/*
 * Represents one peripheral addressed by the ZIndex and GIndex pair. It wraps four parameters for
 * its name, info, data and model id, and projects their fields as plain properties. UpdateAsync
 * refreshes data, info and model id, but not the name.
 */
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network;
using Newtonsoft.Json;
using SQLite;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    public class Peripheral
    {
        public Peripheral(IParameterFactory parameterFactory, byte zIndex, byte gIndex)
        {
            ZIndex = zIndex;
            GIndex = gIndex;
            // All four parameters are created with the same index pair, so they address the same
            // peripheral.
            PeripheralNameParam = parameterFactory.CreatePeripheralNameParameter(ZIndex, GIndex);
            PeripheralInfoParam = parameterFactory.CreatePeripheralInfoParameter(ZIndex, GIndex);
            PeripheralDataParam = parameterFactory.CreatePeripheralDataParameter(ZIndex, GIndex);
            PeripheralModelIdParam = parameterFactory.CreatePeripheralModelIdParameter(ZIndex, GIndex);
        }

        /// <summary>
        /// Ignore and JsonIgnore keep these parameter objects out of SQLite and Json.NET
        /// serialization, leaving the value properties below as the stored form.
        /// </summary>
        [Ignore, JsonIgnore]
        public PeripheralName PeripheralNameParam { get; set; }

        [Ignore, JsonIgnore]
        public PeripheralInfo PeripheralInfoParam { get; set; }

        [Ignore, JsonIgnore]
        public PeripheralData PeripheralDataParam { get; set; }

        [Ignore, JsonIgnore]
        public PeripheralModelId PeripheralModelIdParam { get; set; }

        public string Name
        {
            get => PeripheralNameParam.Name;
            set => PeripheralNameParam.Name = value;
        }

        public byte[] ModelId => PeripheralModelIdParam.ModelId;
        public byte[] Vendor => PeripheralDataParam.Vendor;

        public byte[] MacAddress => PeripheralDataParam.MacAddress;

        public uint NodeId => PeripheralDataParam.NodeId;

        public bool IsInput => PeripheralInfoParam.IsInput;

        public bool IsSleepy => PeripheralInfoParam.IsSleepy;

        public bool IsWired => PeripheralInfoParam.IsWired;

        public PeripheralConnectionType PeripheralConnectionType => PeripheralInfoParam.PeripheralConnectionType;

        public PeripheralType Type => PeripheralInfoParam.Type;

        public byte ZIndex { get; }

        public byte GIndex { get; }

        /// <summary>
        /// Fetches the three parameters one after another, each awaited before the next starts;
        /// forceUpdate is passed to every call.
        /// </summary>
        public async Task UpdateAsync(bool forceUpdate = false)
        {
            await PeripheralDataParam.GetAsync(forceUpdate);
            await PeripheralInfoParam.GetAsync(forceUpdate);
            await PeripheralModelIdParam.GetAsync(forceUpdate);
        }
    }
}
