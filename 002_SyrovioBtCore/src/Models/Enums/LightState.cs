namespace Syrovio.Bt.Core.Models.Enums
{
    /// <summary>
    /// All possible actions a light can have
    /// </summary>
    public enum LightState
    {
        Off=0x00,
        On=0x01,
        Toggle=0x02,
        ActivateLightRegulation=0x03
    }
}
