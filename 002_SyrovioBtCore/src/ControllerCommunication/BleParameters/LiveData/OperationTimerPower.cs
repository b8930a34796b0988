/*
 * Declares the short LiveData property 5 as an unsigned 32-bit value, starting at zero. It adds
 * nothing to the base parameter.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.LiveData
{
    /// <summary>
    /// This is a short parameter.
    /// </summary>
    public class OperationTimerPower : PcsParameter<uint>
    {
        /// <summary>
        /// Four bytes matches the size of the uint value.
        /// </summary>
        public const int PackageSize = 4;

        public OperationTimerPower(IPcsParameterHandler parameterHandler) : base(new ParameterMetaData(
            TopicIds.LiveData,
            5,
            PropertyType.Short,
            nameof(OperationTimerPower)), parameterHandler, 0)
        {
            //nothing to add
        }
    }
}
