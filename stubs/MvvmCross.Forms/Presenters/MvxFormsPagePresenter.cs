// Stand-in for MvvmCross.Forms (Presenters/MvxFormsPagePresenter): shows the page of a view model. The view
// model comes from the request or is built by the IoC container (then started); the page type is the view
// model's name without "Model" (FooViewModel -> FooView). A [MvxMasterDetailPagePresentation] page of Root
// becomes the main page, of Master the root's master; every other page is pushed on the open modal navigation
// page, else on the detail's navigation (closing the master).
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    public class MvxFormsPagePresenter : MvxViewPresenter, IMvxFormsPagePresenter
    {
        public MvxFormsPagePresenter(IMvxFormsViewPresenter platformPresenter)
        {
            PlatformPresenter = platformPresenter;
        }

        public IMvxFormsViewPresenter PlatformPresenter { get; set; }

        public Application FormsApplication => PlatformPresenter?.FormsApplication ?? Application.Current;

        public override async Task<bool> Show(MvxViewModelRequest request)
        {
            var page = CreatePage(request);
            var attribute = page.GetType().GetCustomAttribute<MvxMasterDetailPagePresentationAttribute>();
            switch (attribute?.Position)
            {
                case MasterDetailPosition.Root:
                    FormsApplication.MainPage = page;
                    return true;
                case MasterDetailPosition.Master when FormsApplication.MainPage is MasterDetailPage root:
                    root.Master = page;
                    return true;
                default:
                    await PushAsync(page, attribute?.WrapInNavigationPage ?? true);
                    return true;
            }
        }

        public async Task<bool> Close(IMvxViewModel viewModel)
        {
            var navigation = CurrentNavigation();
            if (navigation == null)
            {
                return false;
            }
            // A modal page, or a page pushed inside a modal navigation page.
            foreach (var modal in navigation.ModalStack.Reverse())
            {
                var stack = modal is NavigationPage modalNavigation ? modalNavigation.Navigation.NavigationStack : new[] { modal };
                var page = stack.LastOrDefault(p => IsPageOf(p, viewModel));
                if (page == null)
                {
                    continue;
                }
                if (stack.Count <= 1)
                {
                    await navigation.PopModalAsync();
                }
                else
                {
                    await PopOrRemoveAsync(modal.Navigation, page);
                }
                return true;
            }
            var detailPage = navigation.NavigationStack.LastOrDefault(p => IsPageOf(p, viewModel));
            if (detailPage == null)
            {
                return false;
            }
            await PopOrRemoveAsync(navigation, detailPage);
            return true;
        }

        /// <summary>The view model's page, bound to it.</summary>
        public virtual Page CreatePage(MvxViewModelRequest request)
        {
            var viewModel = (request as MvxViewModelInstanceRequest)?.ViewModelInstance;
            if (viewModel == null)
            {
                // Only constructs and starts the view model; MvvmCross loads it through its
                // view-model loader, which also runs Prepare and Initialize and hands in the
                // request's parameters.
                viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
                viewModel.Start();
            }
            var page = (Page)Activator.CreateInstance(ViewTypeFor(request.ViewModelType));
            if (page is IMvxPage mvxPage)
            {
                mvxPage.DataContext = viewModel;
            }
            else
            {
                page.BindingContext = viewModel;
            }
            viewModel.ViewCreated();
            return page;
        }

        public virtual Type ViewTypeFor(Type viewModelType)
        {
            var name = viewModelType.Name.EndsWith("ViewModel", StringComparison.Ordinal)
                ? viewModelType.Name.Substring(0, viewModelType.Name.Length - "Model".Length)
                : viewModelType.Name + "View";
            // Scans every loaded assembly on each call and takes the first Page with the derived
            // name; MvvmCross instead looks the view up in the views container that its setup
            // fills.
            var viewType = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => SafeTypes(a))
                .FirstOrDefault(t => t.Name == name && typeof(Page).IsAssignableFrom(t) && !t.IsAbstract);
            return viewType ?? throw new InvalidOperationException($"No view found for {viewModelType.FullName}");
        }

        /// <summary>The navigation pages are pushed on: the detail of a master-detail main page, else the main page's.</summary>
        public virtual INavigation CurrentNavigation()
        {
            var mainPage = FormsApplication?.MainPage;
            return mainPage is MasterDetailPage masterDetail ? masterDetail.Detail?.Navigation : mainPage?.Navigation;
        }

        protected virtual async Task PushAsync(Page page, bool wrapInNavigationPage)
        {
            if (CurrentNavigation()?.ModalStack.LastOrDefault() is NavigationPage modalNavigation)
            {
                await modalNavigation.PushAsync(page);
                return;
            }
            var application = FormsApplication;
            if (application.MainPage is MasterDetailPage masterDetail)
            {
                if (masterDetail.Detail is NavigationPage navigationPage)
                {
                    await navigationPage.PushAsync(page);
                }
                else
                {
                    masterDetail.Detail = wrapInNavigationPage ? new NavigationPage(page) : page;
                }
                // On a phone the master (menu) lies over the detail: it closes so that the page is seen.
                masterDetail.IsPresented = false;
            }
            else if (application.MainPage is NavigationPage navigationPage)
            {
                await navigationPage.PushAsync(page);
            }
            else
            {
                application.MainPage = wrapInNavigationPage ? new NavigationPage(page) : page;
            }
        }

        protected static bool IsPageOf(Page page, IMvxViewModel viewModel)
        {
            var content = page is NavigationPage navigationPage ? navigationPage.CurrentPage : page;
            return ReferenceEquals(content?.BindingContext, viewModel);
        }

        private static async Task PopOrRemoveAsync(INavigation navigation, Page page)
        {
            if (navigation.NavigationStack.LastOrDefault() == page)
            {
                await navigation.PopAsync();
            }
            else
            {
                navigation.RemovePage(page);
            }
        }

        private static Type[] SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
