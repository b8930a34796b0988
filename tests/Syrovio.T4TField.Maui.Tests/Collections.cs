using Xunit;

namespace Syrovio.T4TField.Maui.Tests;

/// <summary>
/// The tests share the application, the dispatcher and the container: they run one after another.
/// </summary>
[CollectionDefinition("app", DisableParallelization = true)]
public class AppCollection
{
}
