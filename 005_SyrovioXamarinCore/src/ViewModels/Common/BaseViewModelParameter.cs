/*
 * Base for screen parameters; the constructor fixes whether the screen opens modally.
 */
namespace Syrovio.Xamarin.Core.ViewModels.Common
{
    public class BaseViewModelParameter
    {
        protected BaseViewModelParameter(bool isModal)
        {
            IsModal = isModal;
        }

        public bool IsModal { get; private set; }
    }
}
