/*
 * Sets up the app's container and its start. It registers services by name suffix plus a few
 * explicit bindings, names the master-detail view model as the start, installs the custom view
 * model locator, and brings an obsolete local database up to date before returning.
 */
using System.Linq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.Services;
using Syrovio.Xamarin.Core.ViewModels;
using Syrovio.Xamarin.Core.ViewPresenter;
using Prism.Events;

namespace Syrovio.Xamarin.Core
{
    public class SyrovioMvxApp : MvxApplication
    {
        public override void Initialize()
        {
            // Every creatable type whose name ends in one of these suffixes is bound, as a lazy
            // singleton, to each interface it implements.
            CreatableTypes()
                .Where(type => type.Name.EndsWith("Service") || type.Name.EndsWith("Manager") || type.Name.EndsWith("Factory") || type.Name.EndsWith("DataStore") || type.Name.EndsWith("Repository"))
                .AsInterfaces()
                .RegisterAsLazySingleton();

            Mvx.LazyConstructAndRegisterSingleton<IBleCommandQueue, ControllerCommunication.BleCommandQueue>();
            // A factory registration, so each resolve reads the controller that is active at that
            // moment and gives null when none is active.
            Mvx.RegisterType<IParameterFactory>(() => Mvx.Resolve<IBleControllerManager>().ActiveController?.ParameterFactory);
            Mvx.RegisterType<IEventAggregatorComponent, EventAggregatorComponent>();
            Mvx.LazyConstructAndRegisterSingleton<IEventAggregator, EventAggregator>();
            Mvx.LazyConstructAndRegisterSingleton<IMvxFormsPageLoader, ViewLoader>();
            Mvx.LazyConstructAndRegisterSingleton<IPlatformSpecificCalls, PlatformSpecificCalls>();

            RegisterAppStart<MasterDetailViewModel>();

            Logger.Init(Mvx.Resolve<ILogger>, "SYROVIO_BT");
            Track.TryToIdentify();
            DropObsoleteDatabaseIfNecessary();
        }

        private void DropObsoleteDatabaseIfNecessary()
        {
            var databaseMigrator = Mvx.IocConstruct<DatabaseMigrator>();
            // Wait blocks Initialize until the check and any rebuild have finished, so the
            // database is ready before the app starts using it.
            databaseMigrator
                .DropObsoleteDatabaseIfNecessaryAsync()
                .Wait();
        }

        protected override IMvxViewModelLocator CreateDefaultViewModelLocator() => new SyrovioViewModelLocator();
    }
}
