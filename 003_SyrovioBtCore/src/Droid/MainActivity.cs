/*
 * Hosts the Xamarin.Forms app in one Android activity under MvvmCross, and asks the user to turn
 * on Bluetooth and location and to grant location permissions. OnCreate sets up dialogs and Forms
 * and registers the activity as an IoC singleton. It then starts the Bluetooth prompt, a
 * location-settings check through the Google Play services client, and a permission request. Their
 * results come back through OnActivityResult and OnRequestPermissionsResult, matched by the
 * private RequestCode values, and are shown as snackbars. Launch intents are stored in
 * StartupState, and on each resume HandleStartupIntents gets storage access, hands the stored
 * stream to the import service and clears the state.
 */
using System;
using MvvmCross;
using Acr.UserDialogs;
using Android;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Google.Android.Material.Snackbar;
using MR.Gestures.Android;
using MvvmCross.Forms.Platforms.Android.Views;
using MvvmCross.Platforms.Android;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Droid.Services;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms.Platform.Android;
using Exception = System.Exception;
using Permission = Android.Content.PM.Permission;
using Result = Android.App.Result;

namespace Syrovio.Bt.Core.Droid
{
  /// <summary>
  /// With SingleTask, launching again with a new intent reaches the running instance through
  /// OnNewIntent instead of creating a second activity, and the listed configuration changes do not
  /// recreate it.
  /// </summary>
  [Activity(
    Icon = "@drawable/icon",
    ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
    ScreenOrientation = ScreenOrientation.Portrait,
    LaunchMode = LaunchMode.SingleTask)]
  public class MainActivity :
    MvxFormsAppCompatActivity,
    IMvxAndroidCurrentTopActivity
  {
    private const string LocationSettingsTag = "SyrovioBT-Location-Settings";

    /// <summary>
    /// Built in OnCreate, connected in OnStart and disconnected in OnStop;
    /// CheckLocationSettingsAsync passes it to the settings API.
    /// </summary>
    private GoogleApiClient _googleApiClient;

    /// <summary>
    /// Keeps a resume that happens while HandleStartupIntents is waiting on permission dialogs from
    /// starting a second import; it is reset on both exit paths.
    /// </summary>
    private bool _isHandlingStartupIntents;

    protected override void OnCreate(Bundle bundle)
    {
      // get default activity and toolbar layouts from the android library of this app
      TabLayoutResource = Resource.Layout.TabLayout;
      ToolbarResource = Resource.Layout.Toolbar;

      // Dialogs need the activity before any alert is shown, including the one awaited in
      // RequestPermissions.
      Acr.UserDialogs.UserDialogs.Init(this);

      base.OnCreate(bundle);

      global::Xamarin.Forms.Forms.Init(this, bundle);

      // Only views with a non-blank StyleId get a ContentDescription; all other views keep their
      // existing one.
      global::Xamarin.Forms.Forms.ViewInitialized += (sender, e) =>
      {
        var styleId = e.View.StyleId;
        // set content description as identifier for windows automation
        if (!string.IsNullOrWhiteSpace(styleId))
        {
          e.NativeView.ContentDescription = styleId;
        }
      };

      // Setup Touch and Multi-Touch Gestures License Key - pass the license key string to the Settings.LicenseKey property.
      Settings.LicenseKey = Syrovio.MRGesturesLicenseKey;

      // offer singleton of activity instance
      Mvx.IoCProvider.RegisterSingleton(this);

      SupportActionBar.SetDisplayHomeAsUpEnabled(true);
      SupportActionBar.SetHomeButtonEnabled(true);

      _googleApiClient = BuildGoogleApiClient();

      // Both calls may open system dialogs; their results arrive later in OnActivityResult and
      // OnRequestPermissionsResult.
      PromptBleStart();
      ShowPermissionRationale();

      // The launch intent is only stored here; OnResume, which follows OnCreate, processes it.
      StartupState.SetIntent(Intent);
    }

    private GoogleApiClient BuildGoogleApiClient()
    {
      return new GoogleApiClient.Builder(this).AddApi(LocationServices.API).Build();
    }

    private static LocationRequest CreateLocationRequest()
    {
      var locationRequest = new LocationRequest();

      // Intervals are in milliseconds, so 10000 is 10 s and the fastest is 5 s; the request is
      // only used to build the settings check.
      locationRequest.SetInterval(10000);
      locationRequest.SetFastestInterval(5000);
      locationRequest.SetPriority(LocationRequest.PriorityBalancedPowerAccuracy);

      return locationRequest;
    }

    private static LocationSettingsRequest BuildLocationSettingsRequest(LocationRequest locationRequest)
    {
      // SetAlwaysShow marks location as required, which changes the wording of the resolution
      // dialog, and SetNeedBle asks for BLE scanning to be enabled as part of the settings.
      return new LocationSettingsRequest.Builder().AddLocationRequest(locationRequest).SetAlwaysShow(true)
        .SetNeedBle(true)
        .Build();
    }

    public void PromptBleStart()
    {
      // On an emulator neither the Bluetooth nor the location prompt is shown.
      if (DroidSetup.IsEmulator())
      {
        return;
      }

      TryEnableBle();
      TryEnableLocation();
    }

    private void TryEnableBle()
    {
      var manager = (BluetoothManager) GetSystemService(BluetoothService);
      var adapter = manager.Adapter;

      // A null adapter means the device has no Bluetooth, and an enabled adapter needs no prompt.
      // The user's answer returns as EnableBluetooth.
      if (adapter is null || adapter.IsEnabled)
      {
        return;
      }

      var intent = new Intent(BluetoothAdapter.ActionRequestEnable);
      StartActivityForResult(intent, (int) RequestCode.EnableBluetooth);
    }

    private async void TryEnableLocation()
    {
      var locationManager = (LocationManager) GetSystemService(LocationService);

      if (!locationManager.IsProviderEnabled(LocationManager.NetworkProvider) &&
        !locationManager.IsProviderEnabled(LocationManager.GpsProvider))
      {
      }

      await CheckLocationSettingsAsync();
    }

    private async System.Threading.Tasks.Task CheckLocationSettingsAsync()
    {
      var locationRequest = CreateLocationRequest();
      var builder = BuildLocationSettingsRequest(locationRequest);
      var result = await LocationServices.SettingsApi.CheckLocationSettingsAsync(_googleApiClient, builder);
      HandleResult(result);
    }

    private void HandleResult(LocationSettingsResult locationSettingsResult)
    {
      var status = locationSettingsResult.Status;

      switch (status.StatusCode)
      {
        // The system dialog's answer returns as CheckLocationSetting, which OnActivityResult
        // ignores. Status codes other than the two listed need no action.
        case LocationSettingsStatusCodes.ResolutionRequired:

          try
          {
            status.StartResolutionForResult(this, (int) RequestCode.CheckLocationSetting);
          }
          catch (IntentSender.SendIntentException)
          {
          }

          break;

        case LocationSettingsStatusCodes.Success:

          // all location settings are satisfied, nothing to do here
          break;
      }
    }

    /// <summary>
    /// BuildVersionCodes.M is API 23, when runtime permissions began.
    /// </summary>
    private bool IsRunningOnAndroid6OrLater => (int) Build.VERSION.SdkInt >= (int) BuildVersionCodes.M;
    /// <summary>
    /// Greater than P (API 28) means API 29 or later.
    /// </summary>
    private bool IsRunningOnAndroid10OrLater => (int) Build.VERSION.SdkInt > (int) BuildVersionCodes.P;

    private bool CheckPermissionGranted(string permissionId)
    {
      Permission permissionResult = ContextCompat.CheckSelfPermission(this, permissionId);
      return permissionResult == Permission.Granted;
    }

    public void ShowPermissionRationale()
    {
      // Before Android 6 permissions are granted at install time, and holding either coarse or
      // fine location is enough to skip the request.
      if (!IsRunningOnAndroid6OrLater ||
        CheckPermissionGranted(Manifest.Permission.AccessCoarseLocation) ||
        CheckPermissionGranted(Manifest.Permission.AccessFineLocation))
      {
        return;
      }

      // The rationale is wanted after an earlier denial. An indefinite snackbar then waits for OK
      // before requesting; otherwise the request goes out at once.
      if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.AccessCoarseLocation))
      {
        var rationaleView = FindViewById(Android.Resource.Id.Content);
        var rationalMessage = AppResources.AndroidPermissionLocationRationale;
        var okMessage = AppResources.Ok;

        Snackbar rationaleSnackbar = Snackbar.Make(rationaleView, rationalMessage, Snackbar.LengthIndefinite)
          .SetAction(okMessage, view => RequestPermissions());
        rationaleSnackbar.Show();
      }
      else
      {
        RequestPermissions();
      }
    }

    private async void RequestPermissions()
    {
      string[] marshmallowBlePermissions;
      string permissionsMessage;

      // The admin build also asks for read access to external storage.
      if (Syrovio.IsAdminApp)
      {
        permissionsMessage = AppResources.AppAdmin_ServiceAuthorization;
        marshmallowBlePermissions = new[]
        {
          Manifest.Permission.AccessCoarseLocation,
          Manifest.Permission.AccessFineLocation,
          Manifest.Permission.ReadExternalStorage,
        };
      }
      else
      {
        permissionsMessage = AppResources.AppUser_ServiceAuthorization;
        marshmallowBlePermissions = new[]
        {
          Manifest.Permission.AccessCoarseLocation,
          Manifest.Permission.AccessFineLocation,
        };
      }

      // RequestPermissions waits on this alert, so the system permission dialog only appears after
      // the user dismisses it.
      await UserDialogs.Instance.AlertAsync(permissionsMessage, "", AppResources.Ok);

      // All permissions share one request code, so OnRequestPermissionsResult handles them as a
      // single result.
      ActivityCompat.RequestPermissions(this, marshmallowBlePermissions, (int) RequestCode.AccessCoarseLocationPermission);
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
      if (requestCode == (int) RequestCode.AccessCoarseLocationPermission)
      {
        var view = FindViewById(Android.Resource.Id.Content);
        // Only the first result is checked, which is coarse location in both arrays. For example,
        // if coarse is granted and fine is denied, the "available" message is shown.
        string message = grantResults.Length > 0 && grantResults[0] == Permission.Granted
          ? AppResources.AndroidPermissionLocationAvailable
          : AppResources.AndroidPermissionLocationDenied;

        var snackbar = Snackbar.Make(view, message, Snackbar.LengthShort);
        snackbar.Show();
      }

      // Base handling runs for every request code, including the one handled above.
      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
      base.OnActivityResult(requestCode, resultCode, data);

      // The enum values are 0, 1 and 2, in declaration order.
      switch ((RequestCode) requestCode)
      {
        case RequestCode.EnableBluetooth:

          var view = FindViewById(Android.Resource.Id.Content);
          string message = null;

          // Any other result code leaves message null, so no snackbar is shown.
          switch ((int) resultCode)
          {
            case (int) Result.Ok:
              message = AppResources.AndroidBluetoothEnabled;
              break;

            case (int) Result.Canceled:
              message = AppResources.AndroidBluetoothDisabled;
              break;
          }

          if (message != null)
          {
            var snackbar = Snackbar.Make(view, message, Snackbar.LengthShort);
            snackbar.Show();
          }

          break;

        case RequestCode.CheckLocationSetting:

          break;
      }
    }

    /// <summary>
    /// Makes this activity the top activity reported to MvvmCross.
    /// </summary>
    public Activity Activity => this;

    protected override void OnStart()
    {
      base.OnStart();

      _googleApiClient.Connect();
    }

    protected override void OnStop()
    {
      _googleApiClient.Disconnect();
      base.OnStop();
    }

    protected override void OnPause()
    {
      // Syrovio.AppState follows the activity: Background on pause, Foreground on resume.
      Syrovio.AppState = AppState.Background;
      base.OnPause();
    }

    protected override void OnResume()
    {
      Syrovio.AppState = AppState.Foreground;
      base.OnResume();
      
      // Runs on every resume but returns at once unless StartupState holds data.
      HandleStartupIntents();
    }

    protected override void OnNewIntent(Intent intent)
    {
      base.OnNewIntent(intent);
      
      // For a SingleTask activity, OnResume follows OnNewIntent, so the stored intent is processed
      // there.
      StartupState.SetIntent(intent);
    }

    private async void HandleStartupIntents()
    {
      if (_isHandlingStartupIntents || !StartupState.HasData)
      {
        return;
      }

      _isHandlingStartupIntents = true;

      try
      {
        // A denial, or any exception while checking or requesting, ends in the catch. It shows a
        // snackbar, drops the stored data and resets the guard, so nothing is imported.
        var storagePermission = Plugin.Permissions.Abstractions.Permission.Storage;
        var status = await CrossPermissions.Current.CheckPermissionStatusAsync(storagePermission);
        if (status != PermissionStatus.Granted)
        {
          var permissionResult = await CrossPermissions.Current.RequestPermissionsAsync(storagePermission);
          // A result map without the storage entry counts as denied.
          if (!permissionResult.TryGetValue(storagePermission, out var permissionStatus) ||
              permissionStatus != PermissionStatus.Granted)
            throw new Exception("Permission denied.");
        }
      }
      catch
      {
        Snackbar.Make(FindViewById(Android.Resource.Id.Content), AppResources.StoragePermissionDenied, Snackbar.LengthShort).Show();
        StartupState.Clear();
        _isHandlingStartupIntents = false;
        return;
      }

      var importService = ServiceUtils.GetService<IImportService>();
      // Each data type goes to one import method with the same stream; None imports nothing.
      switch (StartupState.DataType)
      {
        case StartupDataType.ImportProfile:
          importService.ImportProfile(StartupState.DataStream);
          break;
        case StartupDataType.ImportController:
          importService.ImportController(StartupState.DataStream);
          break;
        case StartupDataType.ImportDataBase:
          importService.ImportSyrovioBtDataBase(StartupState.DataStream);
          break;
        case StartupDataType.ImportLuxEyeDataBase:
          importService.ImportLuxEyeDataBase(StartupState.DataStream);
          break;
        case StartupDataType.None:
          break;
      }

      // Clearing the state keeps the next resume from importing the same data again.
      StartupState.Clear();
      _isHandlingStartupIntents = false;
    }

    /// <summary>
    /// The values are used as Android request codes, so the ordinal of each member is what gets
    /// matched in the result callbacks.
    /// </summary>
    private enum RequestCode
    {
      AccessCoarseLocationPermission,
      EnableBluetooth,
      CheckLocationSetting
    }
  }
}
