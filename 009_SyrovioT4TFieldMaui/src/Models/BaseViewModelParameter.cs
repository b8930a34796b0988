/*
 * Carries whether a page opens modally, a value fixed by the constructor.
 */
namespace Syrovio.T4TField.Maui.Models;

public class BaseViewModelParameter
{
    public BaseViewModelParameter(bool isModal)
    {
        IsModal = isModal;
    }

    public bool IsModal { get; private set; }
}
