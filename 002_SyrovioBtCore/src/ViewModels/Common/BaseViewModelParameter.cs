/*
 * Base for navigation parameters, recording whether the target page opens modally.
 */
namespace Syrovio.Bt.Core.ViewModels.Common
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
