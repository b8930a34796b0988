using System;
using System.IO;
using System.Threading.Tasks;
using MvvmCross;
using Syrovio.Bt.Core.Contracts.Persistence;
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
    }
}
