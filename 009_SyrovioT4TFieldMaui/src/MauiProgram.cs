using Camera.MAUI;
using Microsoft.Extensions.Logging;
using Acr.UserDialogs;
using Plugin.BLE;
using SkiaSharp.Views.Maui.Controls.Hosting;
using ZXing.Net.Maui.Controls;
using CarouselView.Maui;
using Camera.MAUI;
using BluetoothLE = Plugin.BLE.CrossBluetoothLE;
using Microsoft.Extensions.Configuration;
#if ANDROID
using Android.App;
#endif
using Microsoft.Maui.ApplicationModel;
using CommunityToolkit.Maui;
using Syrovio.TFTBackend.RestService.Contracts;
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Resources;
using CommunityToolkit.Maui.Core;
using Syrovio.T4TField.Maui.Pages;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.InitalizeDatabaseService.Contracts;
using Syrovio.TFTBackend.RestService;
#if ANDROID
using Syrovio.T4TField.Maui.Platforms.Android.Services.Nfc;
#endif
using Syrovio.T4TFieldBackend;
using Syrovio.T4TField.Maui.Controls.SliderWheel;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Helpers;
#if ANDROID
using Syrovio.T4TField.Maui.Platforms.Android.Helpers;
#endif
using Syrovio.T4TField.Maui.Services;
using Syrovio.TFTBackend.BluetoothService;
using Syrovio.TFTBackend.BluetoothService.Contracts;
#if ANDROID
using Syrovio.T4TField.Maui.Platforms.Android.Services;
#endif
using System.IO.Compression;
#if ANDROID
using Syrovio.T4TField.Maui.Platforms.Android.Renderers;
#endif
using Syrovio.T4TField.Maui.Controls;
using Microsoft.Maui.Handlers;
using Syrovio.TFTBackend.NfcService.Contracts;
#if ANDROID
using MobileNfcReader = Syrovio.T4TField.Maui.Platforms.Android.Services.Nfc.MobileNfcReader;
#endif
using Syrovio.TFTBackend.InitalizeDatabaseService;
using Syrovio.TFTBackend;

namespace Syrovio.T4TField.Maui
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp(Action<MauiAppBuilder> registerPlatformSpecificServices)
        {
            var builder = MauiApp.CreateBuilder();

#if ANDROID
            UserDialogs.Init(() => Platform.CurrentActivity);
#endif

            builder.UseMauiApp<App>()
                  .UseMauiCarouselView()
                  .UseBarcodeReader()
                  .UseMauiCameraView()
                  .UseMauiCommunityToolkit()
                  .UseSkiaSharp()
                  .ConfigureFonts(fonts =>
                  {
                      fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                      fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                  })
                  .UseLocalizationResourceManager(settings =>
                  {
                      settings.AddResource(AppResources.ResourceManager);
                  })
                  .ConfigureMauiHandlers(handlers =>
                  {
#if ANDROID
                      handlers.AddHandler<ButtonMultiline, ButtonMultilineRenderer>();
                      handlers.AddHandler<BindableDataPicker, BindableDataPikerRenderer>();
                      handlers.AddHandler<BindablePicker, BindablePickerRenderer>();
                      handlers.AddHandler<XFormNumberPicker, NumberPickerRenderer>();

                      #if ANDROID
                      handlers.AddHandler<TouchedBarLayout, TouchedBarLayoutRenderer>();
                      handlers.AddHandler<IndicatorProgressBar, ProgressBarCustomRenderer>();
                      #endif
                      
                      handlers.AddHandler(typeof(SliderWheelView), typeof(JogWheelRenderer));
#endif
                  });

            builder.Services.AddSingleton<INavigationService, NavigationService>();
            
            MauiComponentRegister.MauiComponentRegisterExtension(builder);
            
            BackendSetup.ConfigureBackendServices(builder);

            registerPlatformSpecificServices?.Invoke(builder);
           
            builder.Services.AddSingleton<IBluetoothReader, BluetoothNfcReader>();

#if ANDROID
            builder.Services.AddSingleton<IMobileNfcReader, MobileNfcReader>();
#endif
            builder.Services.AddSingleton<ComunicationProxy>(sp =>
            {
                var bluetoothNfc = sp.GetService<IBluetoothReader>() as BluetoothNfcReader;

                var comProxy = new ComunicationProxy();
                comProxy.SetImplementation(bluetoothNfc);
                return comProxy;
            });
            builder.Services.AddSingleton<INfcCommunication>(sp =>
            {
                var comProxy = sp.GetRequiredService<ComunicationProxy>()
                ;
                return  comProxy;
            });

            builder.Services.AddSingleton<IUserDialogs>(UserDialogs.Instance);
            builder.Services.AddSingleton(Preferences.Default);
            builder.Services.AddSingleton(AppInfo.Current);
            builder.Services.AddSingleton<IT4THttpClient, T4THttpClient>();
            builder.Services.AddSingleton<IPlatformHelpers, PlatformHelpers>();
#if ANDROID
            builder.Services.AddSingleton<IInfoUtils>(new Utils.InfoUtils());
#endif
            builder.Services.AddSingleton<IPlatformSpecificCalls, PlatformSpecificCalls>();
            builder.Services.AddSingleton<ISelectConfigurationUiService, SelectConfigurationUiService>();
            builder.Services.AddSingleton<ILocalNotificationService,LocalNotificationService>();
#if ANDROID
            builder.Services.AddSingleton<ILocalizationInfo,LocalizationInfo>();
#endif

            var serviceCollection = builder.Services;
            var mauiApp = builder.Build();
            IoCProvider.Initialize(mauiApp.Services, serviceCollection);

            PopulateDatabase();
            return mauiApp;
        }
        public static async void PopulateDatabase()
        {
            try
            {
                await IoCProvider.Resolve<IInitalizeDatabaseService>().Initialize();
            }
            catch (Exception ex)
            {
                Logger.Exception("PopulateDatabase failed", ex);
            }
        }
    }
}
