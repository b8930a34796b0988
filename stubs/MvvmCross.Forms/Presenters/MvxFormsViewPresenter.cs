// Stand-in for MvvmCross.Forms' platform view presenter (MvxFormsAndroidViewPresenter on the phone): owns the Forms
// application and hands every request to its Forms page presenter.
using System.Threading.Tasks;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    public class MvxFormsViewPresenter : MvxViewPresenter, IMvxFormsViewPresenter
    {
        public MvxFormsViewPresenter(Application formsApplication)
        {
            FormsApplication = formsApplication;
        }

        public Application FormsApplication { get; set; }

        public IMvxFormsPagePresenter FormsPagePresenter { get; set; }

        public override Task<bool> Show(MvxViewModelRequest request) => FormsPagePresenter.Show(request);
    }
}
