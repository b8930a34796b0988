using Syrovio.Bt.Core.ViewModels.Common;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Syrovio.Bt.Core.ViewModels.InputDeviceList
{
    public abstract class InpDevConfMultiPbViewModel : ConnectionBaseViewModel
    {
        public IList<InpDevChannelViewModel> Channels { get; set; }
        public abstract IList<PickerItemViewModel> FunctionSetList { get; }
        public abstract string IdentifyImg { get; }
        public string Name { get; set; }
        public byte DeviceId { get; set; }
        public abstract object FunctionSet { get; }
        public abstract string FunctionSetDescription { get; }
        public abstract ICommand MoreButtonCommand { get; }

        public InpDevConfMultiPbViewModel(IList<InpDevChannelViewModel> channels, byte deviceId, string name)
        {
            Channels = channels;
            DeviceId = deviceId;
            Name = name;
        }

        /// <summary>
        /// This method updates properties of this class.
        /// </summary>
        /// <returns></returns>
        public abstract Task UpdateChannelConfigurationAsync();

        /// <summary>
        /// Sets set function of all channels.
        /// This method also sets properties FunctionSet and FunctionSetDescription, and updates channel's DataRaw.
        /// </summary>
        public abstract Task SetPbFunctionSetAsync(object pbcFunctionSet);
    }
}
