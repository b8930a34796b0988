/*
 * Byte flags that combine bitwise, so 0x01 | 0x08 gives 0x09, meaning shortcut plus lamp failure
 * together.
 */
using System;

namespace Syrovio.Xamarin.Core.Models
{
    [Flags]
    public enum DeviceError : byte
    {
        None = 0,


        DaliUartShortcut = 0x01,


        DaliUartNoise = 0x02,

 
        DaliUartNoDevice = 0x04,


        DaliUartLampFailure = 0x08
    }
}
