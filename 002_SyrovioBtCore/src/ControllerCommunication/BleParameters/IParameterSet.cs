namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    /// <summary>
    /// Marks the interface of a parameter set (the properties a <see cref="ParameterSet{TParameterSet}"/> serves).
    /// </summary>
    public interface IParameterSet
    {
    }
}
