namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    /// <summary>
    /// All signal combinations the Light Regulation can have
    /// </summary>
    public enum LightRegulationState
    {
        //Regulation state cannot be determined
        UnknownState = -1,

        //Regulation is disabled by user
        DisabledByUser = 0,

        //Light is On and Regulation is running
        LightOnAndRunning = 1,

        //Light is On and Regulation is suspended (PIR is off)
        LightOnAndSuspended = 2,

        //Light is Off and Regulation is running (Static Day Light only)
        LightOffAndRunning = 3,

        //Light is Off and Regulation is supsended (supended by PIR)
        LightOffAndSuspended = 4,

        //Light Regulation is running a calibration
        CalibrationRunning = 5,

        //Light Regulation signals an error
        Error = 6,

        //Light Regulation in test mode
        PirTestMode = 7,

        DayLightRegulationActive = 8,

        DayLightRegulationActiveLevelLimited = 9,

        DayLightRegulationActiveOffTargetLowerRange = 10,

        DayLightRegulationActiveOffTargetUpperRange = 11,

        DayLightRegulationActiveOffNoLightSensor = 12,

        DayLightRegulationActiveOffSystemBusy = 13,

        DayLightRegulationActiveOffSettling = 14
    }
}
