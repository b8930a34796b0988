namespace Syrovio.Bt.Core
{
    using MvvmCross;
    using MvvmCross.ViewModels;

    public class PlatformMvxApp : MvxApplication
    {
        void DropObsoleteDatabaseIfNecessary()
        {
            var databaseMigrator = Mvx.IoCProvider.IoCConstruct<DatabaseMigrator>();
            databaseMigrator.DropObsoleteDatabaseIfNecessaryAsync().Wait();
        }

        public PlatformMvxApp()
        {
        }
    }
}
