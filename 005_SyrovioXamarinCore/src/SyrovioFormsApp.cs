/*
 * Forms application that reacts when the app goes to the background and when it comes back. On
 * sleep it suspends the topmost view model and announces the suspension. The Control app is
 * declared offline at once, while the Config app first waits, either fifteen seconds on non-iOS
 * platforms or, on iOS, until a disconnect message arrives. Resuming cancels that pending wait,
 * resumes the topmost view and announces the resume. All three signals go out through
 * MessagingCenter under the string keys below.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Messages.Bluetooth;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.Views.HomeTabs;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core
{
    public class SyrovioFormsApp : MvxFormsApp
    {
        public const string AppGoOfflineMessage = "AppGoOfflineMessage";
        public const string AppSuspendedMessage = "AppSuspendedMessage";
        public const string AppResumedMessage = "AppResumedMessage";
        private readonly TimeSpan _delayBeforeGoingOffline = TimeSpan.FromSeconds(15);
        /// <summary>
        /// Created on each Config-app sleep, cancelled by OnResume, and cleared once GoOffline sees
        /// that its wait was cancelled.
        /// </summary>
        private CancellationTokenSource _cancellationTokenForGoingOffline;

        protected override void OnStart()
        {
        }

        protected override async void OnSleep()
        {
            SuspendTopmostView();

            MessagingCenter.Send(this, AppSuspendedMessage);
            if (Syrovio.IsAdminApp)
            {
                _cancellationTokenForGoingOffline = new CancellationTokenSource();
                await GoOffline(_cancellationTokenForGoingOffline.Token);
            }
            else
            {
                MessagingCenter.Send(this, AppGoOfflineMessage);
            }
        }

        private static void SuspendTopmostView()
        {
            var topmostPage = Mvx.Resolve<ViewPresenter.MasterDetailViewPresenter>().TryGetTopmostViewModel();
            topmostPage?.Suspended();
        }

        protected override void OnResume()
        {
            ResumeTopmostView();

            Syrovio.AppState = AppState.Resumed;
            _cancellationTokenForGoingOffline?.Cancel();

            MessagingCenter.Send(this, AppResumedMessage);
        }

        private static void ResumeTopmostView()
        {
            var visibleView = Mvx.Resolve<ViewPresenter.MasterDetailViewPresenter>().TryGetTopmostView();

            if (visibleView == null)
            {
                return;
            }

            (visibleView as HomeView)?.GoHome();
            (visibleView.BindingContext as BaseViewModel)?.Resumed();
        }

        private async Task GoOffline(CancellationToken token = default(CancellationToken))
        {
            if (Syrovio.IsAdminApp)
            {
                try
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // On iOS the offline signal waits for the disconnect: listeners get the
                        // token in a WaitForDisconnectingMessage, and when a DisconnectMessage
                        // arrives the offline message is sent on the main thread.
                        MessagingCenter.Send(new WaitForDisconnectingMessage(token), AppGoOfflineMessage);
                        MessagingCenter.Unsubscribe<DisconnectMessage>(this, DisconnectMessage.Name);
                        MessagingCenter.Subscribe<DisconnectMessage>(this, DisconnectMessage.Name, m =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (token.IsCancellationRequested)
                                {
                                    return;
                                }
                                MessagingCenter.Send(this, AppGoOfflineMessage);
                            });
                        });
                    }
                    else
                    {
                        // When OnResume cancels the token, Task.Delay throws
                        // TaskCanceledException, which the catch below absorbs.
                        await Task.Delay(_delayBeforeGoingOffline, token);
                    }
                }
                catch (TaskCanceledException)
                {
                    //Nothing
                }
                // A cancelled wait means the app has come back, so no offline message is sent.
                if (token.IsCancellationRequested)
                {
                    _cancellationTokenForGoingOffline = null;
                    return;
                }
            }

            // On iOS the offline message comes from the subscription above instead.
            if (Device.RuntimePlatform != Device.iOS)
            {
                MessagingCenter.Send(this, AppGoOfflineMessage);
            }
        }
    }
}
