using System;
using System.IO;
using System.Threading.Tasks;
using MvvmCross;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Models.Enums;
using Xunit;

namespace Syrovio.Bt.Control.Tests
{
    [Collection(ProgramCollection.Name)]
    public class StartTests
    {
        private readonly RunningProgram _program;

        public StartTests(RunningProgram program) => _program = program;

        /// <summary>
        /// The program starts as `dotnet run` starts it, on a fresh phone: the agreements come first; once they are
        /// accepted the home page shows its three tabs, the menu opens, and a menu item shows its page in place of the menu.
        /// </summary>
        [Fact]
        public void StartShowsAgreementsThenHomeWithItsTabsAndTheMenuWhoseItemsOpenTheirPages()
        {
            Assert.StartsWith("\n=== Agreements ===", _program.Screen);
            if (_program.Page.Contains("=== Agreements ==="))
            {
                _program.Type("3");
            }
            var screen = _program.Screen;
            var home = screen.IndexOf("=== Control ===", StringComparison.Ordinal);
            Assert.True(home > 0, screen);
            var homePage = screen.Substring(home);
            Assert.Contains("tab: Scenes", homePage);
            Assert.Contains("tab: Notifications", homePage);

            var menu = _program.Type("1");
            Assert.Contains("=== Menu ===", menu);
            Assert.Contains("List of controllers", menu);
            Assert.Contains("=== About ===", _program.Type(_program.Item("About")));
            // The start created the database (the obsolete-database check).
            Assert.True(File.Exists(Mvx.IoCProvider.Resolve<IConnectionProvider>().DbPath), screen);
        }

        /// <summary>A database backup opened with the Control app (the start's argument) is refused: only the configuration app imports.</summary>
        [Fact]
        public void AFileOpenedWithTheAppIsRefusedByTheControlAppsImport()
        {
            var backup = Path.Combine(_program.Folder, "backup.osrambtdb");
            File.WriteAllBytes(backup, new byte[40]);

            _program.OnMain(() =>
            {
                Program.OpenFile(backup);
                return Task.FromResult(0);
            });

            Assert.Contains("Import only in config app", _program.Until("Import only in config app"));
            _program.Type("1");
        }

        /// <summary>Choosing the language again rebuilds the home page with its menu in place of the one shown.</summary>
        [Fact]
        public void LanguageChosenShowsTheHomeAgain()
        {
            if (_program.Page.Contains("=== Agreements ==="))
            {
                _program.Type("3");
            }
            _program.Type("1");
            _program.Type(_program.Item("Settings"));
            _program.Type(_program.Item("Language"));
            // the first tap selects the language, the second applies it
            _program.Type(_program.Item("ENGLISH"), _program.Item("ENGLISH"));

            Assert.StartsWith("\n=== Control ===\n[1] menu\n[2] tab: Scenes", _program.Page);
        }

        /// <summary>The special user H725 has every permission: the menu's features and the God checks.</summary>
        [Fact]
        public void SpecialUserH725SeesTheMenusFeaturesAndPassesTheGodChecks()
        {
            var users = Mvx.IoCProvider.Resolve<IUserService>();
            var user = users.GetUser();
            users.SaveUser(new User { Name = "H725", Company = "Syrovio" });
            try
            {
                Assert.True(users.IsGod);
                Assert.True(Mvx.IoCProvider.Resolve<IAppConfigurationService>().IsAppFeatureSupported(AppFeaturesType.Settings));
            }
            finally
            {
                users.SaveUser(user);
            }
        }
    }
}
