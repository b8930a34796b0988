using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FormsHost;
using Xamarin.Forms;
using Syrovio.Tests;
using Xunit;

namespace Syrovio.Bt.Control.Tests
{
    /// <summary>
    /// The program, started once for all tests as `dotnet run` starts it on a fresh phone (Program.Main runs once a
    /// process): the screen's input is typed line by line and its output read back.
    /// </summary>
    public sealed class RunningProgram : IDisposable
    {
        private readonly ConsoleProgram _program;

        public RunningProgram()
        {
            Folder = Path.Combine(Path.GetTempPath(), "bt-start-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SYROVIO_DATA", Path.Combine(Folder, "data"));
            Environment.SetEnvironmentVariable("SYROVIO_SETTINGS_DIR", Path.Combine(Folder, "settings"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Folder, "home"));
            _program = new ConsoleProgram(Program.Main);
            Settle(0);
        }

        public string Folder { get; }

        /// <summary>All that the screen printed so far.</summary>
        public string Screen => _program.Text;

        /// <summary>The page (or dialog) printed last.</summary>
        public string Page
        {
            get
            {
                var screen = Screen;
                return screen.Substring(Math.Max(0, screen.LastIndexOf("\n=== ", StringComparison.Ordinal)));
            }
        }

        /// <summary>Types the lines one after another, each once the screen has settled; returns what they printed.</summary>
        public string Type(params string[] lines)
        {
            var start = Screen.Length;
            foreach (var line in lines)
            {
                var before = Screen.Length;
                _program.Type(line);
                Settle(before);
            }
            return Screen.Substring(start);
        }

        /// <summary>The number of the item of the page printed last whose line holds <paramref name="text"/>.</summary>
        public string Item(string text)
        {
            var line = Page.Split('\n').First(l => l.StartsWith("[") && l.Contains(text));
            return line.Substring(1, line.IndexOf(']') - 1);
        }

        /// <summary>Waits (at most 30 s) until the page printed last holds <paramref name="text"/> and the screen is still; returns the page.</summary>
        public string Until(string text)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!Page.Contains(text) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(100);
            }
            Settle(0);
            return Page;
        }

        /// <summary>Runs <paramref name="job"/> on the main thread, as a tap does, and waits for its end.</summary>
        public T OnMain<T>(Func<Task<T>> job)
        {
            var done = new TaskCompletionSource<T>();
            Host.Post(async () =>
            {
                try
                {
                    done.SetResult(await job());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(30)), "the job did not end");
            return done.Task.Result;
        }

        /// <summary>The view model of type <typeparamref name="T"/> of a page shown now (tabs, pushed and modal pages).</summary>
        public T ViewModel<T>() where T : class => OnMain(() => Task.FromResult(
            Pages(Application.Current.MainPage, new System.Collections.Generic.HashSet<Page>()).Select(p => p.BindingContext).OfType<T>().FirstOrDefault()));

        public void Dispose()
        {
            if (!_program.HasEnded)
            {
                _program.Quit();
            }
            Directory.Delete(Folder, true);
        }

        /// <summary>The page and those it holds, each once (a modal page's navigation lists the modal stack it stands in).</summary>
        private static System.Collections.Generic.IEnumerable<Page> Pages(Page page, System.Collections.Generic.ISet<Page> seen)
        {
            if (page == null || !seen.Add(page))
            {
                yield break;
            }
            yield return page;
            var children = page switch
            {
                MasterDetailPage masterDetail => new[] { masterDetail.Master, masterDetail.Detail },
                NavigationPage navigation => navigation.Navigation.NavigationStack.Concat(navigation.Navigation.ModalStack).ToArray(),
                TabbedPage tabbed => tabbed.Children.ToArray(),
                _ => page.Navigation.ModalStack.ToArray()
            };
            foreach (var child in children.SelectMany(c => Pages(c, seen)))
            {
                yield return child;
            }
        }

        /// <summary>Waits until the screen printed past <paramref name="from"/> and then stayed still for a while.</summary>
        private void Settle(int from)
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            var length = -1;
            var still = DateTime.UtcNow;
            while (DateTime.UtcNow < deadline)
            {
                Thread.Sleep(100);
                var now = Screen.Length;
                if (now != length)
                {
                    length = now;
                    still = DateTime.UtcNow;
                }
                else if (now > from && DateTime.UtcNow - still > TimeSpan.FromSeconds(1.5) && !IsLoading())
                {
                    return;
                }
            }
        }

        /// <summary>A loading indicator is up (the screen printed its start and not yet its end).</summary>
        private bool IsLoading()
        {
            var screen = Screen;
            return screen.LastIndexOf("(loading: ", StringComparison.Ordinal) > screen.LastIndexOf("(loading ends)", StringComparison.Ordinal);
        }
    }

    [CollectionDefinition(Name)]
    public class ProgramCollection : ICollectionFixture<RunningProgram>
    {
        public const string Name = "the program";
    }
}
