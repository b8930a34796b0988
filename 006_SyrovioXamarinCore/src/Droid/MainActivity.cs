/*
 * Hosts the Android side of the app: a single-task, portrait-locked activity that boots
 * Xamarin.Forms and MvvmCross, then asks the user to turn on Bluetooth, meet the location settings
 * and grant location and storage permissions. The answers to those prompts come back through
 * OnActivityResult and OnRequestPermissionsResult, which match the request codes of a private enum
 * and show snackbars or trace messages. Launch intents are stored in StartupState on create and on
 * each new intent, and OnResume drains them through HandleStartupIntents, which secures storage
 * permission before handing the stream to the import service. The location client is connected in
 * OnStart and disconnected in OnStop. A separate application class keeps the current-activity
 * plugin pointed at the activity most recently created, started or resumed.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Bluetooth;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Support.V7.App;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Views;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Support.Design.Widget;
using Android.Content;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;

using Plugin.CurrentActivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Droid.Services;

using Acr.UserDialogs;

using Android.Gms.Common.Apis;
using Android.Gms.Location;

using Syrovio.Xamarin.Core;

namespace Syrovio.Xamarin.Core.Droid
{
    /// <summary>
    /// SingleTask means a launch aimed at a running instance arrives through OnNewIntent rather
    /// than creating a new activity, and the listed config changes stop rotation or resizing from
    /// recreating it.
    /// </summary>
    [Activity(Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class MainActivity : FormsAppCompatActivity, IMvxAndroidView, IMvxAndroidCurrentTopActivity
    {
        /// <summary>
        /// These values are matched again in OnRequestPermissionsResult and OnActivityResult, so a
        /// code changed or added here needs a matching case there.
        /// </summary>
        private enum RequestCode
        {
            AccessCoarseLocationPermission = 0,
            EnableBluetooth = 1,
            CheckLocationSetting = 2
        }

        /// <summary>
        /// Tag for every trace message written by the location-settings check and its result
        /// handling.
        /// </summary>
        private const string LocationSettingsTag = "SyrovioBT-Location-Settings";

        /// <summary>
        /// Set while HandleStartupIntents is awaiting the permission plugin, so a second OnResume
        /// in that window returns early instead of starting a parallel import; both exit paths
        /// reset it.
        /// </summary>
        private bool _isHandlingStartupIntents;

        /// <summary>
        /// Provides the entry point to Google's unified location services
        /// </summary>
	    private GoogleApiClient _googleApiClient;

        /// <summary>
        /// Order matters here: toolbar and tab resources must be set before base.OnCreate, and
        /// Forms.Init must run before anything that reads Forms.Context or creates Forms pages.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            // Layout for the toolbar and tab sections on each page
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.TabLayout;

            base.OnCreate(bundle);

            Forms.Init(this, bundle);
			// Copies a non-blank Forms StyleId onto the native view's ContentDescription; views
			// with an empty or whitespace StyleId keep their existing description.
			Forms.ViewInitialized += (sender, e) =>
			{
				var id = e.View.StyleId;
				if (string.IsNullOrWhiteSpace(id))
					return;

				e.NativeView.ContentDescription = id;
			};
			
            MR.Gestures.Android.Settings.LicenseKey = Syrovio.MRGesturesLicenseKey;
            // The factory reads Forms.Context each time a dialog is needed, not once at init.
            UserDialogs.Init(() => (Activity)Forms.Context);

            var presenter = GetService<IMvxViewPresenter>() as MvxFormsPagePresenter;
            // If the resolved presenter is not an MvxFormsPagePresenter, OnCreate stops here and
            // skips loading the app, the singleton registrations, the Bluetooth and location
            // prompts and the saving of the launch intent.
            if (presenter == null)
            {
                return;
            }

            var app = new SyrovioFormsApp();
            presenter.MvxFormsApp = app;
            LoadApplication(app);

            // App start runs after LoadApplication so the presenter already holds the Forms app it
            // will show pages in.
            GetService<IMvxAppStart>().Start();

            // Registered both as the concrete type and as the top-activity interface, so other
            // services can resolve this instance either way.
            Mvx.RegisterSingleton<MainActivity>(this);
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(this);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            // The client is only built here; it is connected in OnStart, which Android calls after
            // OnCreate.
            _googleApiClient = BuildGoogleApiClient();

            // Both calls can open system UI, so the Bluetooth and location prompts may appear
            // before or with the permission request.
            PromptBleStart();
            ShowPermissionRationale();

            // Only stores the launch intent; the import itself runs from OnResume.
            StartupState.SetIntent(Intent);
        }

        private GoogleApiClient BuildGoogleApiClient()
        {
            return new GoogleApiClient.Builder(this)
                .AddApi(LocationServices.API)
                .Build();
        }

        /// <summary>
        /// This request is never used to receive updates here; it only describes the desired
        /// accuracy and rate to the settings check.
        /// </summary>
        private static LocationRequest CreateLocationRequest()
        {
            // Nested calls return the same LocationRequest instance, useful for quick instantiation
            return new LocationRequest()
                .SetInterval(10000) //10 seconds, in milliseconds
                .SetFastestInterval(5000) //5 seconds, in milliseconds
                .SetPriority(LocationRequest.PriorityBalancedPowerAccuracy);
        }

        /// <summary>
        /// SetAlwaysShow makes the resolution dialog appear without a "never" option, and
        /// SetNeedBle asks that Bluetooth Low Energy scanning be enabled as part of the settings.
        /// </summary>
        private static LocationSettingsRequest BuildLocationSettingsRequest(LocationRequest locationRequest)
        {
            // Return a LocationSettingsRequest builder with a location request that needs BLE
            return new LocationSettingsRequest.Builder()
                .AddLocationRequest(locationRequest)
                .SetAlwaysShow(true)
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
            // Check for ble support
            var manager = (BluetoothManager)GetSystemService(Context.BluetoothService);
            // Adapter is null on a device without Bluetooth; then no prompt is shown and nothing
            // is reported.
            var adapter = manager.Adapter;

            if (adapter != null)
            {
                // Prompt to enable ble if not enabled already
                if (!adapter.IsEnabled)
                {
                    var promptBleIntent = new Intent(BluetoothAdapter.ActionRequestEnable);
                    // Callback will happen at OnActivityResult
                    StartActivityForResult(promptBleIntent, (int)RequestCode.EnableBluetooth);
                }
            }
        }

        /// <summary>
        /// async void, so PromptBleStart returns before the settings check finishes and nothing
        /// awaits or observes its outcome.
        /// </summary>
        private async void TryEnableLocation()
        {
            await CheckLocationSettingsAsync();
        }

        private async Task CheckLocationSettingsAsync()
        {
            var locationRequest = CreateLocationRequest();
            var locationSettingsRequest = BuildLocationSettingsRequest(locationRequest);
            var locationSettingsResult = await LocationServices.SettingsApi.CheckLocationSettingsAsync(_googleApiClient, locationSettingsRequest);
            HandleResult(locationSettingsResult);
        }

        private void HandleResult(LocationSettingsResult locationSettingsResult)
        {
            var status = locationSettingsResult.Status;
            // Only three codes are handled; any other status falls through the switch with no
            // trace and no dialog. Example: ResolutionRequired opens the system dialog, whose
            // answer arrives in OnActivityResult under CheckLocationSetting.
            switch (status.StatusCode)
            {
                case (int)CommonStatusCodes.Success:
                    Mvx.TaggedTrace(LocationSettingsTag, "All location settings are satisfied.");
                    break;
                case (int)CommonStatusCodes.ResolutionRequired:
                    Mvx.TaggedTrace(LocationSettingsTag, "Location settings are not satisfied. Show the user a dialog to upgrade location settings.");
                    try
                    {
                        status.StartResolutionForResult((Activity)this, (int)RequestCode.CheckLocationSetting);
                    }
                    catch (IntentSender.SendIntentException)
                    {
                        Mvx.TaggedTrace(LocationSettingsTag, "PendingIntent unable to execute request.");
                    }
                    break;
                case (int)LocationSettingsStatusCodes.SettingsChangeUnavailable:
                    Mvx.TaggedTrace(LocationSettingsTag, "Location settings are inadequate, and cannot be fixed here. Dialog not created.");
                    break;
            }
        }

        /// <summary>
        /// API level 23 (Marshmallow) introduced runtime permissions; older versions grant them at
        /// install time.
        /// </summary>
        private bool IsRunningOnAndroid6OrLater
        {
            get { return global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.M; }
        }

        private bool CheckPermissionGranted(string permissionId)
        {
            var grantResult = ContextCompat.CheckSelfPermission(this, permissionId);
            return grantResult == global::Android.Content.PM.Permission.Granted;
        }

        public void ShowPermissionRationale()
        {
            // Nothing is requested before Android 6 or when either coarse or fine location is
            // already granted.
            if (!IsRunningOnAndroid6OrLater ||
                CheckPermissionGranted(global::Android.Manifest.Permission.AccessCoarseLocation) ||
                CheckPermissionGranted(global::Android.Manifest.Permission.AccessFineLocation))
            {
                return;
            }

            // Provide an additional rationale to the user if the permission was not granted
            // and the user would benefit from additional context for the use of the permission.
            // For example if the user has previously denied the permission.
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, global::Android.Manifest.Permission.AccessCoarseLocation))
            {
                // The indefinite snackbar stays until the user taps OK, and only that tap triggers
                // the request.
                Snackbar.Make(FindViewById(global::Android.Resource.Id.Content), AppResources.AndroidPermissionLocationRationale, Snackbar.LengthIndefinite)
                        .SetAction(AppResources.Ok, view => { RequestPermissions(); })
                        .Show();
            }
            else
            {
                RequestPermissions();
            }
        }
        
        private void RequestPermissions()
        {
            // Register for all needed permissions
            var permissions = new[]
            {
                global::Android.Manifest.Permission.AccessCoarseLocation,
                global::Android.Manifest.Permission.ReadExternalStorage
            };

            // Both permissions share one request code, and the result handler looks only at the
            // first grant, which corresponds to coarse location, the first entry in the array.
            ActivityCompat.RequestPermissions(
                this, // Activity
                permissions,
                (int)RequestCode.AccessCoarseLocationPermission
            );
        }

        // As per ActivityCompat.ShouldShowRequestPermissionRationale documentation this can be a part of any sort of flow, including onCreate checks.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == (int)RequestCode.AccessCoarseLocationPermission)
            {
                var rootView = FindViewById(global::Android.Resource.Id.Content);

                // Example: results [Granted, Denied] show the "available" text, since storage is
                // ignored; an empty array, as after an interrupted request, shows the "denied"
                // text.
                string rationaleText = grantResults != null && grantResults.Length > 0 && grantResults[0] == global::Android.Content.PM.Permission.Granted 
                    ? AppResources.AndroidPermissionLocationAvailable 
                    : AppResources.AndroidPermissionLocationDenied;

                Snackbar.Make(rootView, rationaleText, Snackbar.LengthShort)
                        .Show();
            }
            // The base call runs for every request code, including ones this class does not
            // handle.
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // The base handler runs first, for every request code, before the codes from
            // RequestCode are matched.
            base.OnActivityResult(requestCode, resultCode, data);

            switch (requestCode)
            {
                case (int)RequestCode.EnableBluetooth:
                    var rootView = FindViewById(global::Android.Resource.Id.Content);

                    string enableBleAnswerText = null;
                    // Result codes other than Ok and Canceled leave the text null, so no snackbar
                    // is shown.
                    switch (resultCode)
                    {
                        case Result.Ok: // 'Yes' to enable Ble
                            enableBleAnswerText = AppResources.AndroidBluetoothEnabled;
                            break;
                        case Result.Canceled: // 'No' to enable Ble
                            enableBleAnswerText = AppResources.AndroidBluetoothDisabled;
                            break;
                    }

                    if (enableBleAnswerText != null)
                    {
                        Snackbar.Make(rootView, enableBleAnswerText, Snackbar.LengthShort)
                                .Show();
                    }
                    break;
                case (int)RequestCode.CheckLocationSetting:
                    // The user's answer to the location-settings dialog is only traced; nothing
                    // else reacts to it.
                    switch (resultCode)
                    {
                        case Result.Ok:
                            Mvx.TaggedTrace(LocationSettingsTag, "User agreed to make required location settings changes.");
                            break;
                        case Result.Canceled:
                            Mvx.TaggedTrace(LocationSettingsTag, "User chose not to make required location settings changes.");
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// These properties exist to satisfy the MvvmCross view interface and hold whatever is
        /// assigned to them.
        /// </summary>
        public object DataContext { get; set; }
        public IMvxViewModel ViewModel { get; set; }

        /// <summary>
        /// Lets MvvmCross start activities through this one; their results reach OnActivityResult,
        /// where codes not in RequestCode fall through unhandled.
        /// </summary>
        public void MvxInternalStartActivityForResult(Intent intent, int requestCode)
        {
            StartActivityForResult(intent, requestCode);
        }

        public MvvmCross.Binding.BindingContext.IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Answers IMvxAndroidCurrentTopActivity with this instance, matching the singleton
        /// registered in OnCreate.
        /// </summary>
        public Activity Activity { get { return this; } }

		protected override void OnStart()
		{
			base.OnStart();
            // Connect returns at once and the connection completes later, so it pairs with the
            // Disconnect in OnStop for each visible period.
            _googleApiClient.Connect();
		}

        protected override void OnStop()
		{
            _googleApiClient.Disconnect();
            base.OnStop();
		}

        protected override void OnPause()
        {
            // The shared app state is switched before the base calls, to Background on pause and
            // back to Foreground on resume.
            Syrovio.AppState = AppState.Background;
            base.OnPause();
        }

        protected override void OnResume()
        {
            Syrovio.AppState = AppState.Foreground;
            base.OnResume();

            // Runs after base.OnResume so the activity is fully resumed when permission dialogs or
            // snackbars appear.
            HandleStartupIntents();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // In SingleTask mode a repeat launch lands here; the intent is only stored, and the
            // OnResume that follows processes it.
            StartupState.SetIntent(intent);
        }

        private async void HandleStartupIntents()
        {
            // Returns when there is nothing stored or an import from an earlier resume is still
            // awaiting permission.
            if (!StartupState.HasData || _isHandlingStartupIntents)
            {
                return;
            }

            _isHandlingStartupIntents = true;

            try
            {
                // If storage is not granted it is requested; a missing or non-granted answer
                // throws so that the catch below handles it like any other failure.
                var permission = Plugin.Permissions.Abstractions.Permission.Storage;
                var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
                if (permissionStatus != PermissionStatus.Granted)
                {
                    var permissionResult = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                    if (!permissionResult.TryGetValue(permission, out var permissionResultValue) || permissionResultValue != PermissionStatus.Granted)
                    {
                        throw new Exception("Permission denied.");
                    }
                }
            }
            catch
            {
                // Covers both a denial and any exception from the plugin: the stored data is
                // cleared so the next resume does not ask again for the same intent, and the guard
                // flag is released.
                var rootView = FindViewById(global::Android.Resource.Id.Content);
                Snackbar.Make(rootView, AppResources.StoragePermissionDenied, Snackbar.LengthShort)
                        .Show();
                StartupState.Clear();
                _isHandlingStartupIntents = false;
                return;
            }
             
            // The import service is resolved only once storage access is confirmed.
            var importService = GetService<IImportService>();

            // Each recognised data type passes the stored stream to its import method; an unknown
            // type is logged as an error, and in every case the state is cleared after the switch
            // so the same data is not imported twice.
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
                case StartupDataType.ImportFirmware:
                    break;
                default:
                    Mvx.Error("Unknown intent. Must be defined in StartupDataType");
                    break;
            }

            StartupState.Clear();
            _isHandlingStartupIntents = false;
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <returns>The service.</returns>
        /// <typeparam name="TService">The 1st type parameter.</typeparam>
        private static TService GetService<TService>() where TService : class
        {
            // Thin wrapper over the MvvmCross container, used for the presenter, app start and
            // import service.
            return Mvx.Resolve<TService>();
        }
    }

    /// <summary>
    /// Application subclass with the app theme and Debuggable turned off.
    /// </summary>
    [global::Android.App.ApplicationAttribute(Theme = "@style/SyrovioTheme", Debuggable = false)]
    public class MainApplication : global::Android.App.Application, global::Android.App.Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Xamarin.Android needs this JNI handle constructor to create the managed object for the
        /// Java-side application instance.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registers itself so the callbacks below run for every activity in the process.
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            // Created, started and resumed all set the current activity, so the plugin follows
            // whichever activity last reached one of those states.
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity) { }

        public void OnActivityPaused(Activity activity) { }

        /// <summary>
        /// Paused, stopped and destroyed leave the plugin's activity unchanged, so it can still
        /// point at an activity that is no longer visible.
        /// </summary>
        public void OnActivityResumed(Activity activity) 
        {
            CrossCurrentActivity.Current.Activity = activity;            
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

        public void OnActivityStarted(Activity activity) 
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity) { }
    }
}
