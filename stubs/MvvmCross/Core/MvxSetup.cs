// Stand-in for MvvmCross (Core/MvxSetup): the start of an MvvmCross app on its platform. Initialize builds the IoC
// container, the logging, the app (CreateApp, then its Initialize), the view presenter, and ends in InitializeLastChance;
// a platform setup and the app's own setup override these steps to register their services.
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MvvmCross.Core
{
    public abstract class MvxSetup
    {
        public bool IsInitialized { get; private set; }

        /// <summary>Runs every step once, in MvvmCross' order.</summary>
        public virtual void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }
            InitializeIoC();
            InitializeLoggingServices();
            var app = CreateApp();
            Mvx.IoCProvider.RegisterSingleton<MvxApplication>(app);
            app.Initialize();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxNavigationService>(() => new MvxNavigationService());
            InitializeViewPresenter();
            InitializeLastChance();
            IsInitialized = true;
        }

        protected virtual IMvxIoCProvider InitializeIoC()
        {
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IMvxIoCProvider>(ioc);
            return ioc;
        }

        /// <summary>Registers the log provider and the app's default log (IMvxLog).</summary>
        protected virtual void InitializeLoggingServices()
        {
            var logProvider = CreateLogProvider();
            Mvx.IoCProvider.RegisterSingleton<IMvxLogProvider>(logProvider);
            Mvx.IoCProvider.RegisterSingleton<IMvxLog>(logProvider.GetLogFor("Mvx"));
        }

        protected virtual IMvxLogProvider CreateLogProvider() => new MvxLogProvider();

        protected abstract MvxApplication CreateApp();

        /// <summary>Creates the view presenter and registers it as IMvxViewPresenter.</summary>
        protected abstract void InitializeViewPresenter();

        protected virtual void InitializeLastChance()
        {
        }
    }
}
