/*
 * Each ErrorIndex value is the shift of the ControllerError bit in the same order; for example
 * index 3 gives 1 << 3 = 8, DaliUartLampFailure.
 */
using System;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors
{
    [Flags]
    public enum ControllerError : byte
    {
        None = 0,
        DaliUartShortcut = 1 << 0,
        DaliUartNoise = 1 << 1,
        DaliUartNoDevice = 1 << 2,
        DaliUartLampFailure = 1 << 3,
    }

    public enum ErrorIndex
    {
        DaliShortCut = 0,
        DisturbedDaliLine,
        ErrorNoDaliDeviceDetected,
        DaliUartLampFailure,
    }
}
