/*
 * Holds a single ushort configuration property, MdInhibitTime, settable only from inside the
 * class.
 */
namespace Syrovio.Bt.Core.ViewModels.ConfigurationPage
{
    using Utils;
    using ViewModels.Common;

    public class ConfBaseMdViewModel : ConnectionBaseViewModel
    {
        public ConfigurationModifyProperty<ushort> MdInhibitTime { get; private set; }
    }
}
