// Stand-in for MvvmCross.Forms (Presenters/IMvxFormsViewPresenter, IMvxFormsPagePresenter): the platform's
// presenter (which owns the Forms application) and the Forms page presenter that shows the pages.
using MvvmCross.Presenters;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    public interface IMvxFormsViewPresenter : IMvxViewPresenter
    {
        Application FormsApplication { get; set; }
    }

    public interface IMvxFormsPagePresenter : IMvxViewPresenter
    {
    }
}
