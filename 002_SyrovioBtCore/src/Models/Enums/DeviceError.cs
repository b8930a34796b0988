using System;

namespace Syrovio.Bt.Core.Models.Enums
{
    [Flags]
    public enum DeviceError : byte
    {
        //No error, normal operation
        None = 0,

        //Shortcut in DALI line - this can be checked by the controller itself
        DaliUartShortcut = 0x01,

        //Noise in DALI line - this can be checked periodically by the controller (when it doesn't send any command), if the controller sends a command and it detects noise this is not flagged!
        DaliUartNoise = 0x02,

        //No device answers to commands - this is already signalled via swarm message (error "no device responded" - swarm_err_dev_skip), so this is redundant
        DaliUartNoDevice = 0x04,

        /// <summary>
        /// Retrieved from DALI bus on the LampFailure byte, flags if there is an error in device (bit 1)
        /// "lamp missing"
        /// "0" no failure in light fitting:              "false"
        /// "1" "lampfailure" (pos. responses): "true"
        /// </summary>
        DaliUartLampFailure = 0x08,
    }
}
