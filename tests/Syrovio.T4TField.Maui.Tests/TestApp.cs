/*
 * Builds a fresh MAUI app on each call for page and popup tests. It sets a dispatcher that runs
 * actions inline, then registers the backend and on-machine replacements for phone services. After
 * that it applies the caller's registrations and hands the built container to the backend
 * IoCProvider. Last, it creates a new Application whose main page is an empty navigation page,
 * which it returns. Each call replaces the dispatcher provider, the container and
 * Application.Current, so nothing carries over from an earlier test, but two tests cannot run at
 * the same time.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;
using Syrovio.T4TFieldBackend;

namespace Syrovio.T4TField.Maui.Tests;

/// <summary>
/// What the phone gives the app's pages in a test: a dispatcher that runs work at once, an
/// application whose main page is a navigation page, preferences in memory and the container.
/// </summary>
internal static class TestApp
{
    /// <summary>
    /// Serialises the process-wide switch of the dispatcher provider.
    /// </summary>
    private static readonly object Gate = new object();

    public static NavigationPage Start(Action<IServiceCollection> register)
    {
        lock (Gate)
        {
            // SetCurrent is process-wide, so from here on GetForCurrentThread returns an
            // ImmediateDispatcher on every thread.
            DispatcherProvider.SetCurrent(new ImmediateDispatcherProvider());
        }

        // the backend as the program joins it, then the platform services the phone gives
        var builder = MauiApp.CreateBuilder();
        // Backend registrations come first; with Microsoft DI the last registration of a service
        // wins when one is resolved, so register(...) at the end can override any of them.
        BackendSetup.ConfigureBackendServices(builder);
        builder.Services.AddSingleton<IPreferences, MemoryPreferences>();
        builder.Services.AddSingleton<Syrovio.T4TField.Maui.Contracts.IInfoUtils, TestInfoUtils>();
        // Uses the library's shared Current instance rather than a new one.
        builder.Services.AddSingleton<LocalizationResourceManager.Maui.ILocalizationResourceManager>(LocalizationResourceManager.Maui.LocalizationResourceManager.Current);
        builder.Services.AddSingleton<Syrovio.TFTBackend.FileService.Contracts.IFileService, TestFileService>();
        builder.Services.AddSingleton<Syrovio.TFTBackend.BluetoothService.Contracts.IBluetoothReader, Syrovio.TFTBackend.BluetoothService.BluetoothNfcReader>();
        // The proxy's implementation is the Bluetooth reader singleton, resolved lazily after
        // register(...) has run; the as cast gives null if a different reader type was registered.
        builder.Services.AddSingleton<Syrovio.TFTBackend.NfcService.Contracts.INfcCommunication>(sp =>
        {
            var proxy = new Syrovio.T4TField.Maui.Services.ComunicationProxy();
            proxy.SetImplementation(sp.GetRequiredService<Syrovio.TFTBackend.BluetoothService.Contracts.IBluetoothReader>() as Syrovio.TFTBackend.BluetoothService.BluetoothNfcReader);
            return proxy;
        });
        register(builder.Services);
        var app = builder.Build();
        // Passing both the provider and the collection lets IoCProvider.Resolve in tests use this
        // container.
        IoCProvider.Initialize(app.Services, builder.Services);

        // An empty ContentPage as root gives navigation a page to push onto.
        var root = new NavigationPage(new ContentPage());
#pragma warning disable CS0618
        // Setting MainPage is marked obsolete, so CS0618 is suppressed; assigning a new
        // Application makes it current for the code under test.
        Application.Current = new Application { MainPage = root };
#pragma warning restore CS0618
        return root;
    }

    private sealed class ImmediateDispatcherProvider : IDispatcherProvider
    {
        /// <summary>
        /// A new dispatcher on each call; it holds no state.
        /// </summary>
        public IDispatcher GetForCurrentThread() => new ImmediateDispatcher();
    }

    private sealed class ImmediateDispatcher : IDispatcher
    {
        /// <summary>
        /// False tells callers they may do UI work directly on the current thread.
        /// </summary>
        public bool IsDispatchRequired => false;

        public bool Dispatch(Action action)
        {
            action();
            return true;
        }

        /// <summary>
        /// The delay is ignored: the action runs at once, so delayed UI work happens synchronously
        /// in tests.
        /// </summary>
        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            action();
            return true;
        }

        /// <summary>
        /// Creating a timer fails with NotSupportedException.
        /// </summary>
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
    }
}

/// <summary>
/// Preferences kept in memory (the platform's store is not on this machine).
/// </summary>
internal sealed class MemoryPreferences : IPreferences
{
    /// <summary>
    /// Values are kept boxed under their key alone; sharedName is ignored, so every share name uses
    /// this one dictionary.
    /// </summary>
    private readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

    public bool ContainsKey(string key, string sharedName = null) => _values.ContainsKey(key);

    public void Remove(string key, string sharedName = null) => _values.TryRemove(key, out _);

    public void Clear(string sharedName = null) => _values.Clear();

    public void Set<T>(string key, T value, string sharedName = null) => _values[key] = value;

    /// <summary>
    /// The stored object is cast to T, so reading with another type throws; for example, Set("k",
    /// 1) followed by Get("k", 1L) raises InvalidCastException.
    /// </summary>
    public T Get<T>(string key, T defaultValue, string sharedName = null) => _values.TryGetValue(key, out var value) ? (T)value : defaultValue;
}

/// <summary>
/// The device facts the Android InfoUtils reads, for a test: downloads go to a temporary folder.
/// </summary>
internal sealed class TestInfoUtils : Syrovio.T4TField.Maui.Contracts.IInfoUtils
{
    /// <summary>
    /// A dash-less Guid gives each instance its own download path; the folder is not created here.
    /// </summary>
    public string DownloadFolder { get; } = Path.Combine(Path.GetTempPath(), "t4tfield-tests-" + Guid.NewGuid().ToString("N"));

    public string GetAppVersion() => "1.0";

    public string GetStoreName() => "none";

    public string GetLinkToStore() => string.Empty;

    public bool ExistExternalStorage() => true;

    public string GetDownloadFolderPath() => DownloadFolder;

    public string GetInAppBillingProductName(string name) => name;

    /// <summary>
    /// Bluetooth as the default reader matches the Bluetooth reader registered in Start.
    /// </summary>
    public Syrovio.TFTBackend.NfcService.NfcDataTypes.NfcReaderType GetDefaultNfcReaderType() => Syrovio.TFTBackend.NfcService.NfcDataTypes.NfcReaderType.Bluetooth;
}
