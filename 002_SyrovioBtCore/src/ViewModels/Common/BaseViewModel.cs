/*
 * Base of every screen's view model. It gives the services most screens use (dialogs, event
 * aggregation, users, localization, app info, log), resolved on first use, the title and busy flag
 * the pages bind, the parameter a screen was opened with, and navigation: a screen is built by the
 * IoC container, handed its parameter and started, then shown by the master-detail presenter as a
 * push, a modal, a clean stack or a new root. The page calls Loaded, Suspended and Resumed around
 * the MvvmCross lifecycle; Cleanup runs when the page leaves for good.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.ViewModels;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewPresenter;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Common
{
    public abstract class BaseViewModel : MvxViewModel
    {
        /// <summary>
        /// Values kept across screens for the app's lifetime (e.g. the last filter of a list).
        /// </summary>
        public static readonly IDictionary<string, object> MemoryCache = new Dictionary<string, object>();

        private IUserDialogs _userDialogs;
        private IEventAggregatorComponent _eventAggregator;
        private ILocalizationService _localizationService;
        private IUserService _userService;
        private IAppInfo _appInfo;
        private IMvxLog _mvxLogger;
        private string _title;
        private bool _isBusy;
        private ICommand _cancelCommand;

        protected BaseViewModel()
        {
        }

        #region Services

        protected IUserDialogs UserDialogs => _userDialogs ?? (_userDialogs = ServiceUtils.GetService<IUserDialogs>());

        /// <summary>
        /// This view model's own subscriptions; UnsubscribeAll in Cleanup removes them all.
        /// </summary>
        protected IEventAggregatorComponent EventAggregator =>
            _eventAggregator ?? (_eventAggregator = new EventAggregatorComponent(ServiceUtils.GetService<Prism.Events.IEventAggregator>()));

        protected ILocalizationService LocalizationService => _localizationService ?? (_localizationService = ServiceUtils.GetService<ILocalizationService>());

        protected IUserService UserService => _userService ?? (_userService = ServiceUtils.GetService<IUserService>());

        protected IAppInfo AppInfo => _appInfo ?? (_appInfo = ServiceUtils.GetService<IAppInfo>());

        protected IMvxLog MvxLogger => _mvxLogger ?? (_mvxLogger = ServiceUtils.GetService<IMvxLog>());

        #endregion

        #region Binding properties

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public virtual bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// True once the page has appeared, until Cleanup.
        /// </summary>
        public bool IsShown { get; private set; }

        /// <summary>
        /// The parameter the screen was opened with (ShowViewModel and the like), or null.
        /// </summary>
        public BaseViewModelParameter ClassParameter { get; private set; }

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(async () => await Cancel()));

        #endregion

        #region Lifecycle

        /// <summary>
        /// The page got this view model as its binding context.
        /// </summary>
        public virtual void Loaded()
        {
        }

        public override void ViewAppeared()
        {
            IsShown = true;
            base.ViewAppeared();
        }

        /// <summary>
        /// The page is covered by another one or the app went to the background.
        /// </summary>
        public virtual void Suspended()
        {
        }

        /// <summary>
        /// The app came back to the foreground with this screen on top.
        /// </summary>
        public virtual void Resumed()
        {
        }

        /// <summary>
        /// The page left the navigation for good.
        /// </summary>
        public virtual Task Cleanup()
        {
            IsShown = false;
            _eventAggregator?.UnsubscribeAll();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes this screen.
        /// </summary>
        public virtual Task<bool> Close()
        {
            return Presenter.Close(this);
        }

        /// <summary>
        /// Leaves this screen without applying anything; a modal screen is closed like any other.
        /// </summary>
        protected virtual Task<bool> Cancel()
        {
            return Presenter.Close(this);
        }

        #endregion

        #region Navigation

        public Task<bool> ShowViewModel<T>(BaseViewModelParameter parameter = null) where T : BaseViewModel
        {
            return Show<T>(parameter, null);
        }

        public Task<bool> ShowModalViewModel<T>(BaseViewModelParameter parameter = null) where T : BaseViewModel
        {
            return Show<T>(parameter, RequestType.Modal);
        }

        public Task<bool> ShowAsCleanViewModel<T>(BaseViewModelParameter parameter = null) where T : BaseViewModel
        {
            return Show<T>(parameter, RequestType.Clean);
        }

        public Task<bool> ShowAsRootViewModel<T>() where T : BaseViewModel
        {
            return Show<T>(null, RequestType.Root);
        }

        /// <summary>
        /// Closes every screen above the home screen.
        /// </summary>
        public Task GoBackHome()
        {
            return Presenter.PopToRootAsync();
        }

        private static MasterDetailViewPresenter Presenter => ServiceUtils.GetService<MasterDetailViewPresenter>();

        private static Task<bool> Show<T>(BaseViewModelParameter parameter, RequestType? requestType) where T : BaseViewModel
        {
            var viewModel = Mvx.IoCProvider.IoCConstruct<T>();
            viewModel.ClassParameter = parameter;
            viewModel.Start();

            var request = new MvxViewModelInstanceRequest(viewModel);
            if (requestType.HasValue)
            {
                request.PresentationValues[MasterDetailViewPresenter.RequestTypeKey] = requestType.Value.ToString();
            }
            return Presenter.Show(request);
        }

        #endregion
    }
}
