/*
 * Presents the app's pages inside the master-detail shell. A request may carry a RequestType:
 * Modal opens the page modally over the current one, Root makes it the new root of the detail,
 * Clean closes every modal and every page above the detail's root (the home page) and then shows it
 * as a request without one (a page is pushed there, so that closing it leads home again; the shell
 * replaces the shell), None shows nothing; a
 * request without one is shown as its view's presentation attribute says (the shell itself, its
 * menu, or a push). A view model whose [Permission] excludes the running app type is not shown.
 * Every presented page goes to OnPagePresented, where a platform subclass can hook in. The topmost
 * page and its view model are what the app suspends and resumes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters;
using MvvmCross.ViewModels;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewPresenter
{
    public class MasterDetailViewPresenter : MvxFormsPagePresenter
    {
        public const string RequestTypeKey = "RequestType";

        /// <summary>
        /// A root page asked for while the shell is being built (its view model shows the home page when it is
        /// loaded): it becomes the shell's detail once the shell is the main page.
        /// </summary>
        private Page _pendingDetailRoot;
        private bool _showingShell;

        public MasterDetailViewPresenter(IMvxFormsViewPresenter viewPresenter)
            : base(viewPresenter)
        {
        }

        /// <summary>
        /// The shell, once it is the main page; else null.
        /// </summary>
        public MasterDetailPage RootMasterDetailPage => FormsApplication?.MainPage as MasterDetailPage;

        public override async Task<bool> Show(MvxViewModelRequest request)
        {
            var requestType = RequestTypeOf(request);
            if (requestType == RequestType.None || !BaseView.IsPermitted(request.ViewModelType))
            {
                return false;
            }

            if (requestType == RequestType.Clean)
            {
                await PopToRootAsync();
            }

            if (requestType == null || requestType == RequestType.MasterDetail || requestType == RequestType.PreAppStart || requestType == RequestType.Clean)
            {
                _showingShell = true;
                bool shown;
                try
                {
                    shown = await base.Show(request);
                }
                finally
                {
                    _showingShell = false;
                }
                if (_pendingDetailRoot != null && RootMasterDetailPage != null)
                {
                    SetDetailRoot(_pendingDetailRoot);
                    _pendingDetailRoot = null;
                }
                var presented = TryGetTopmostView();
                if (shown && presented != null)
                {
                    OnPagePresented(presented);
                }
                return shown;
            }

            var page = CreatePage(request);
            switch (requestType)
            {
                case RequestType.Modal:
                    await CurrentNavigation().PushModalAsync(new NavigationPage(page));
                    break;
                case RequestType.Root:
                    SetDetailRoot(page);
                    break;
            }
            OnPagePresented(page);
            return true;
        }

        /// <summary>
        /// Closes every modal page and every page above the detail's root.
        /// </summary>
        public async Task PopToRootAsync()
        {
            await PopModalsAsync();
            var navigation = CurrentNavigation();
            if (navigation != null && navigation.NavigationStack.Count > 1)
            {
                await navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// The page on top: the last modal page, else the top of the detail's stack.
        /// </summary>
        public Page TryGetTopmostView()
        {
            var navigation = CurrentNavigation();
            var page = navigation?.ModalStack.LastOrDefault() ?? navigation?.NavigationStack.LastOrDefault() ?? FormsApplication?.MainPage;
            while (page is NavigationPage navigationPage && navigationPage.CurrentPage != null)
            {
                page = navigationPage.CurrentPage;
            }
            return page is MasterDetailPage masterDetail ? masterDetail.Detail : page;
        }

        public BaseViewModel TryGetTopmostViewModel()
        {
            return TryGetTopmostView()?.BindingContext as BaseViewModel;
        }

        /// <summary>
        /// Called with each page this presenter showed.
        /// </summary>
        protected virtual void OnPagePresented(Page page)
        {
        }

        private static RequestType? RequestTypeOf(MvxViewModelRequest request)
        {
            if (request.PresentationValues != null
                && request.PresentationValues.TryGetValue(RequestTypeKey, out var value)
                && Enum.TryParse(value, out RequestType requestType))
            {
                return requestType;
            }
            return null;
        }

        private async Task PopModalsAsync()
        {
            var navigation = CurrentNavigation();
            while (navigation != null && navigation.ModalStack.Count > 0)
            {
                await navigation.PopModalAsync();
            }
        }

        private void SetDetailRoot(Page page)
        {
            var root = RootMasterDetailPage;
            if (_showingShell)
            {
                _pendingDetailRoot = page;
                return;
            }
            if (root == null)
            {
                FormsApplication.MainPage = new NavigationPage(page);
                return;
            }
            root.Detail = new NavigationPage(page);
            root.IsPresented = false;
        }
    }
}
