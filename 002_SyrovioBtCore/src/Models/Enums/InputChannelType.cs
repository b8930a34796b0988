using System.Text;

namespace Syrovio.Bt.Core.Models.Enums
{
    public enum InputChannelType
    {
        //Push Button / switch input
        ButtonSwitchInput = 0x01, 

        //Motion Detector
        MotionDetector = 0x02, 

        //Light Sensor
        LightSensor = 0x03, 
        ManualAnalogInput = 0x04,
        Encoder = 0x05,
        Buzzer = 0x06,

        //Undefined channel type
        Unknown = 0x07
    }
}
