namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// All DALI actuator (controller) types
    /// </summary>
    public enum ActuatorType
    {
        FluorescentLamps = 0,
        SelfContainedEmergencyLighting = 1,
        DischargeLamps = 2,
        LowVoltageHalogenLamps = 3,
        SupplyVoltageControllerForIncandescentLamps = 4,
        ConversionFromDigitalToDCVoltage = 5,
        LedModules = 6,
        SwitchingFunction = 7,
        ColourControl = 8,
        Sequencer = 9,
        OpticalControl = 10,
        Unknown = 11,

        //multi device type control gear (for DALI commands therefore, see IEC62386 part 101)
        MultiDeviceTypeControlGear = 0xff
    }
}
