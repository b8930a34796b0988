/*
 * Names the kinds of feature a device can have, and the status a feature reports.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public enum FeatureType
    {
        AstroDIM,
        ConstantLumen,
        Corridor,
        DexalPSU,
        DimToDark,
        DriverGuard,
        EmergencyMode,
        EndOfLife,
        LampOperatingTime,
        LuminaireInfo,
        MainsDIM,
        MonitoringData,
        OperatingCurrent,
        PresenceDetection,
        SoftSwitchOff,
        StepDIM,
        ThermalProtection,
        TouchDim,
        TuningFactor,
        Dimming,
        MaintenanceFactor,
        PowerOnDelay,
        PWM_SETTINGS,
        DALI_DT6,
        /// <summary>
        /// An alias sharing ConstantLumen's underlying value, so both names compare equal and
        /// parsing either gives the same value.
        /// </summary>
        CONSTANT_LUMEN = ConstantLumen
    }

    public enum FeatureStatus
    {
        None,
        Warning,
        Error
    }
}
