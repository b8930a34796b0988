// Stand-in for MvvmCross.Forms (Core/MvxFormsSetup<TApplication, TFormsApplication>): the setup of an MvvmCross app
// whose views are Xamarin.Forms pages. It creates the MvvmCross app (TApplication, through the IoC container) and the
// Forms application (TFormsApplication), and a view presenter that shows the pages in that application through the
// Forms page presenter of CreateFormsPagePresenter.
using MvvmCross.Core;
using MvvmCross.Forms.Presenters;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Core
{
    public abstract class MvxFormsSetup<TApplication, TFormsApplication> : MvxSetup
        where TApplication : MvxApplication
        where TFormsApplication : Application, new()
    {
        private TFormsApplication _formsApplication;

        /// <summary>The Forms application, created on first use (after Forms is initialized).</summary>
        public TFormsApplication FormsApplication => _formsApplication ?? (_formsApplication = new TFormsApplication());

        protected override MvxApplication CreateApp() => Mvx.IoCProvider.IoCConstruct<TApplication>();

        protected override void InitializeViewPresenter()
        {
            var presenter = new MvxFormsViewPresenter(FormsApplication);
            presenter.FormsPagePresenter = CreateFormsPagePresenter(presenter);
            Mvx.IoCProvider.RegisterSingleton<IMvxFormsViewPresenter>(presenter);
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
        }

        protected virtual IMvxFormsPagePresenter CreateFormsPagePresenter(IMvxFormsViewPresenter viewPresenter)
        {
            var formsPagePresenter = new MvxFormsPagePresenter(viewPresenter);
            Mvx.IoCProvider.RegisterSingleton<IMvxFormsPagePresenter>(formsPagePresenter);
            return formsPagePresenter;
        }
    }
}
