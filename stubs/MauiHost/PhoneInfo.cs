// Stand-in for MAUI's Android AppInfo and DeviceInfo (IAppInfo, IDeviceInfo): the app is the program that runs (its
// assembly's name and version), the device an Android phone, and the app's files (IFileSystem) lie in the host's data
// folder, its packaged files beside the program.
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace MauiHost
{
    internal sealed class PhoneInfo : IAppInfo, IDeviceInfo, IFileSystem
    {
        private readonly AssemblyName _app = (Assembly.GetEntryAssembly() ?? typeof(PhoneInfo).Assembly).GetName();

        public string PackageName => this._app.Name;

        string IAppInfo.Name => this._app.Name;

        public string VersionString => this.Version.ToString(3);

        public Version Version => this._app.Version ?? new Version(1, 0, 0);

        public string BuildString => this.Version.Revision.ToString();

        public AppTheme RequestedTheme => AppTheme.Light;

        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;

        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        public void ShowSettingsUI() => Screen.Note("app settings of the OS");

        public string Model => "stand-in phone";

        public string Manufacturer => "none";

        string IDeviceInfo.Name => Environment.MachineName;

        string IDeviceInfo.VersionString => "14";

        Version IDeviceInfo.Version => new Version(14, 0);

        public DevicePlatform Platform => DevicePlatform.Android;

        public DeviceIdiom Idiom => DeviceIdiom.Phone;

        public DeviceType DeviceType => DeviceType.Virtual;

        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(Host.DataFolder, "cache")).FullName;

        public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Host.DataFolder, "files")).FullName;

        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) =>
            Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }
}
