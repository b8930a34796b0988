/*
 * Overwrites a command's data buffer with zeros in place, so bytes from a previous command are not
 * sent again.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.HCL;
using Syrovio.Bt.Core.Models.HCL;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    public static class HclParametersUtils
    {
        /// <summary>
        /// Initializes all data parameters.
        /// </summary>
        /// <param name="data"></param>
        public static void InitializeDataParametes(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
                data[i] = 0;
        }
    }
}
