/*
 * Sets up MvvmCross startup for the Android Control app. The constructor fixes the app type and
 * the notification icon. Both overrides run their base setup first and then register singletons
 * that are only built when first resolved.
 */
using MvvmCross;
using MvvmCross.IoC;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Droid;
using Syrovio.Bt.Core.Droid.Services;
using Syrovio.Bt.Core.Shared.Common.Services;
using Syrovio.Bt.Control.Shared.Services;
using Syrovio.Bt.Shared.Services;

namespace Syrovio.BT.Control.Droid
{
    public class Setup : DroidSetup
    {
        #region Fields
        private readonly AppType _appType;
        #endregion

        #region Constructors
        public Setup() : base()
        {
            // The app type is stored once here, so every AppInfo this setup registers reports
            // Control.
            _appType = AppType.Control;

            //Property to set notification icon for this application
            LocalNotificationService.NotificationIconId = 2131165608;
        }
        #endregion

        #region Protected methods
        protected override IMvxIoCProvider InitializeIoC()
        {
            var result = base.InitializeIoC();
            // The factory runs on first resolve rather than now, and it captures the _appType
            // value that the constructor assigned.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppInfo>(() => new AppInfo(_appType));
            return result;
        } 

        protected override void InitializeLastChance()
        {
            base.InitializeLastChance();
            // Both loaders come from class files and are registered after the base step completes;
            // like AppInfo, they are created lazily.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppConfigurationLoaderService, AppConfigurationLoaderFromClassFileService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IControllersFeaturesLoaderService, ControllersFeaturesLoaderFromClassFileService>();
        }
        #endregion
	}
}
