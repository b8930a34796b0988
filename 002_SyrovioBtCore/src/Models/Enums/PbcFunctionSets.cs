namespace Syrovio.Bt.Core.Models.Enums
{
    public enum PbcFunctionSets
    {
        //tunable white (1 ch)
        Default = 0x00,
        TunableWhite1ch = 0x00,
        //tunable white (2 ch)
        TunableWhite2ch = 0x01,
        //dimming (2 ch)
        Dimming2ch= 0x02,
        //dimming (4 ch)
        Dimming4ch = 0x03,
        //scene control 
        SceneControl = 0x04,
        //LR resume
        LrResume = 0x05,
        //tunable white (1 ch) with HCL resume
        TunableWhite1chHcl = 0x06,
        //Customized - the command is given as parameter
        Customized = 0x07,
        //not a known function set
        Unknown = 0xFF
    };
}
