using System;
using System.IO;
using System.Threading;
using MvvmCross;
using Syrovio.Bt.Core.Contracts.Persistence;
using Xunit;

namespace Syrovio.Bt.Control.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The program starts as `dotnet run` starts it, on a fresh phone: the agreements come first; once they are
        /// accepted the home page shows its three tabs, the menu opens, and a menu item shows its page in place of the menu.
        /// </summary>
        [Fact]
        public void StartShowsAgreementsThenHomeWithItsTabsAndTheMenuWhoseItemsOpenTheirPages()
        {
            var folder = Path.Combine(Path.GetTempPath(), "bt-start-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SYROVIO_DATA", Path.Combine(folder, "data"));
            Environment.SetEnvironmentVariable("SYROVIO_SETTINGS_DIR", Path.Combine(folder, "settings"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(folder, "home"));
            var output = new StringWriter();
            Console.SetIn(new StringReader("3\n1\n4\nquit\n"));
            Console.SetOut(output);

            var exitCode = -1;
            var program = new Thread(() => exitCode = Program.Main(Array.Empty<string>())) { IsBackground = true };
            program.Start();
            var ended = program.Join(TimeSpan.FromSeconds(90));

            var screen = output.ToString();
            Assert.True(ended, "the program did not end:\n" + screen);
            Assert.Equal(0, exitCode);
            var agreements = screen.IndexOf("=== Agreements ===", StringComparison.Ordinal);
            var home = screen.IndexOf("=== Control ===", StringComparison.Ordinal);
            var menu = screen.IndexOf("=== Menu ===", StringComparison.Ordinal);
            Assert.True(agreements >= 0 && agreements < home && home < menu, screen);
            var homePage = screen.Substring(home, menu - home);
            Assert.Contains("tab: Scenes", homePage);
            Assert.Contains("tab: Notifications", homePage);
            var about = screen.IndexOf("=== About ===", StringComparison.Ordinal);
            Assert.True(about > menu, screen);
            Assert.Contains("List of controllers", screen.Substring(menu, about - menu));
            // The start created the database (the obsolete-database check).
            Assert.True(File.Exists(Mvx.IoCProvider.Resolve<IConnectionProvider>().DbPath), screen);
            Directory.Delete(folder, true);
        }
    }
}
