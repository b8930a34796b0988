namespace Syrovio.TFTBackend.DataModel.Data.Contracts
{
    /// <summary>
    /// The operating mode of the device on the reader, found by comparing its properties with those each mode of the
    /// device description names.
    /// </summary>
    public interface IOperatingModeData
    {
        OperatingModeEnum GetCurrentOperatingModeEnum();
        OperatingModeReportEnum GetCurrentReportOperatingModeEnum();
        string GetCurrentReportOperatingModeName();
        void SetOperatingModeEnum(OperatingModeEnum operatingModeEnum);
    }

    public enum OperatingModeEnum
    {
        None,
        OnOff,
        AstroDim
    }

    public enum OperatingModeReportEnum
    {
        None,
        OnOff,
        AstroDim,
        StepDim_AstroDim_Dali_WiringSelection,
        AstroDim_Dali,
        AstroDim_PresenceDetection_Dali,
        StepDim_Dali,
        StepDimInverse_Dali,
        Autodetect_OnOff_StepDimInverse_Dali,
        Autodetect_AstroDim_StepDimInverse_Dali,
        MainsDim_Dali,
        Dali,
        AstroDim_103_L10x_130_L3x,
        AstroDim_104_LxxD100,
        AstroDim_DALI_DT8,
        AstroDim_DALI_LED,
        Autoselect_CustomDali,
        MainsDim_100_pL36,
        Presence,
        StepDim_103_L10x_130_L3x,
        StepDim_104_L35xD100,
        StepDim_104_LxxD100,
        StepDim_DALI_LED
    }
}
