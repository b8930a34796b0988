/*
 * Builds the app shell from injected services. The constructor stores them, loads the XAML
 * resources, passes every service to the flyout main page and pins the light theme. Two exception
 * handlers send details to the console through LogException.
 */
using System.Diagnostics;
using Acr.UserDialogs;
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Pages;

namespace Syrovio.T4TField.Maui;

public partial class App : Application
{
    private readonly INavigationService _navigationService;
    private readonly IUserDialogs _userDialogs;
    private readonly IInfoUtils _infoUtils;
    private readonly IPreferences _settings;
    private readonly ILocalizationResourceManager _resourceManager;
    public App(INavigationService navigationService, IUserDialogs userDialogs, IPreferences settings, ILocalizationResourceManager resourceManager, IInfoUtils infoUtils)
	{
		_navigationService = navigationService;
		_userDialogs = userDialogs;
        _settings = settings;
        _resourceManager = resourceManager;
        _infoUtils = infoUtils;
        // Runs before MainPage is assigned, so the merged dictionaries from App.xaml are loaded
        // before the page is created.
        InitializeComponent();
        MainPage = new MainFlyoutPage(_navigationService, _userDialogs, _settings, _resourceManager,_infoUtils);
        // Reset to false on every construction, so the flag starts unset each time the app is
        // launched.
        _settings.Set("IsLiabilityPopupShown", false);
        Application.Current.UserAppTheme = AppTheme.Light;
        //Block Theme Change 
        RequestedThemeChanged += (s, e) => { Application.Current.UserAppTheme = AppTheme.Light; };
    }

    protected override async void OnStart()
    {
        base.OnStart();
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // The cast uses as, so an exception object that is not an Exception becomes null and
        // nothing is logged.
        var ex = e.ExceptionObject as Exception;
        if (ex != null)
        {
            // Log the exception and its inner exceptions.
            LogException(ex);
        }
    }
    private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    { // Log the exception
      // e.SetObserved(); to prevent it from crashing the app.
        LogException(e.Exception);
        // Marking the exception observed stops the runtime from escalating it.
        e.SetObserved();
    }
    private void LogException(Exception ex)
    { // Log the exception details.
        Console.WriteLine("-------------------------------------");
        Console.WriteLine($"Exception Type: {ex.GetType()}");
        Console.WriteLine("Message: " + ex.Message);
        Console.WriteLine("Stack Trace: " + ex.StackTrace);
        Console.WriteLine("Source: " + ex.Source);
        Console.WriteLine($"Target Site: {ex.TargetSite}");
        // Only the first inner exception's message is printed, not its stack trace or any deeper
        // inner exceptions.
        if (ex.InnerException != null)
        {
            Console.WriteLine("Inner Exception: " + ex.InnerException.Message);
        }
        if (!string.IsNullOrEmpty(ex.HelpLink))
        {
            Console.WriteLine("Help Link: " + ex.HelpLink);
        }
        Console.WriteLine("-------------------------------------");
    }
}
