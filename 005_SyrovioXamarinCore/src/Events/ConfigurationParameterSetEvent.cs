/*
 * Prism event carrying a PcsParameter; distinct type from the Changed variant.
 */
namespace Syrovio.Xamarin.Core.Events
{
    using ControllerCommunication.BleParameters;

    using Prism.Events;

    public class ConfigurationParameterSetEvent : PubSubEvent<PcsParameter>
    {
    }
}
