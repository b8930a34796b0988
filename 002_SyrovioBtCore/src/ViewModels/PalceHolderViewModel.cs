/*
 * Exposes a fixed display text and is marked with the Permission attribute for AppType.Control.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;

namespace Syrovio.Bt.Core.ViewModels
{
    [Permission(AppType.Control)]
    public class PalceHolderViewModel : ConnectionBaseViewModel
    {
        public string Text => "View 2";
    }
}
