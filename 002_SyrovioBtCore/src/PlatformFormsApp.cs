namespace Syrovio.Bt.Core
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Messages.Bluetooth;
    using MvvmCross;
    using MvvmCross.Forms.Core;
    using Utils;
    using ViewModels.Common;
    using ViewPresenter;
    using Views.HomeTabs;
    using Xamarin.Forms;

    public class PlatformFormsApp : MvxFormsApplication
    {
        public PlatformFormsApp()
        {
        }

        public const string AppGoOfflineMessage = "AppGoOfflineMessage";
        public const string AppSuspendedMessage = "AppSuspendedMessage";
        public const string AppResumedMessage = "AppResumedMessage";

        private CancellationTokenSource _cancellationTokenForGoingOffline;
        private readonly TimeSpan _delayBeforeGoingOffline = TimeSpan.FromSeconds(15);

        protected override void OnStart()
        {
        }

        protected override async void OnSleep()
        {
            SuspendTopmostView();
            MessagingCenter.Send(this, AppSuspendedMessage);

            if (Syrovio.IsAdminApp)
            {
                this._cancellationTokenForGoingOffline = new CancellationTokenSource();
                await GoOffline(this._cancellationTokenForGoingOffline.Token);
            }
            else
            {
                MessagingCenter.Send(this, AppGoOfflineMessage);
            }
        }

        protected override void OnResume()
        {
            ResumeTopmostView();
            Syrovio.AppState = AppState.Resumed;
            this._cancellationTokenForGoingOffline?.Cancel();
            MessagingCenter.Unsubscribe<DisconnectMessage>(this, DisconnectMessage.Name);
            MessagingCenter.Send(this, AppResumedMessage);
        }

        static void SuspendTopmostView()
        {
            ServiceUtils.GetService<MasterDetailViewPresenter>().TryGetTopmostViewModel()?.Suspended();
        }

        static void ResumeTopmostView()
        {
            var topmostView = ServiceUtils.GetService<MasterDetailViewPresenter>().TryGetTopmostView();

            if (topmostView == null)
            {
                return;
            }

            //resume home view here only, home view will resume the project list view, ble anouncment view or auto connection view
            //object's Resumed will call again resulting double action if one call resume in the view and one calls to resume in the view model.
            if (topmostView is HomeView homeView)
            {
                homeView.GoHome();
            }

            if (topmostView.BindingContext is BaseViewModel baseViewModel)
            {
                baseViewModel.Resumed();
            }
        }

        async Task GoOffline(CancellationToken token = default)
        {
            //give active retrieve some time to interrupt going offline
            if (Syrovio.IsAdminApp)
            {
                try
                {
                    /* IOS platform has special BLE operations that needs to be completed before disconnecting from BLE. So in this special case
                     * we send the message to BLEManger to wait for operations to complete and then disconnect from BLE. In ios this is done to
                     * avoid blocking the OS main thread when waiting during a BLE operation.
                     */
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        MessagingCenter.Send(new WaitForDisconnectingMessage(token), AppGoOfflineMessage);

                        MessagingCenter.Unsubscribe<DisconnectMessage>(this, DisconnectMessage.Name);
                        MessagingCenter.Subscribe<DisconnectMessage>(this, DisconnectMessage.Name, m => Device.BeginInvokeOnMainThread(() =>
                        {
                            if (!token.IsCancellationRequested)
                                MessagingCenter.Send(this, AppGoOfflineMessage);
                        }));
                    }
                    else
                    {
                        await Task.Delay(this._delayBeforeGoingOffline, token);
                    }
                }
                catch (TaskCanceledException)
                {
                }
                
                if (token.IsCancellationRequested)
                {
                    this._cancellationTokenForGoingOffline = null;
                    return;
                }
            }

            //if ble manager waits for disconnecting and wait for disconnecting is not interrupted meaning App has not resumed ...
            if (Device.RuntimePlatform != Device.iOS)
            {
                MessagingCenter.Send(this, AppGoOfflineMessage);
            }

            //just wait for the app to resume, nothing todo
        }
    }
}
