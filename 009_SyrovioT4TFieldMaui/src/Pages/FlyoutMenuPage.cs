/*
 * Builds a side menu entirely in code: a header image, a divider, six tappable rows, another
 * divider and a version footer, laid out in a five-row grid. LoadMenuItems replaces the whole page
 * content, both at construction and on every LanguageChangedMessage, so row titles follow the
 * currently selected resource culture. Four rows navigate through the injected navigation service
 * and then close the flyout. The feedback row drafts an email that includes device details, and
 * the share row opens the system share sheet with store links. The share and feedback handlers
 * close the flyout whether or not their action succeeded.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Controls.ListItem;
using Syrovio.T4TField.Maui.Pages.About;
using Syrovio.T4TField.Maui.Pages.EnableNfc;
using Syrovio.T4TField.Maui.Pages.OnlineService;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TFieldBackend;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.Messaging.Events;
using Syrovio.T4TField.Messaging.Events;
using System.Collections.ObjectModel;
using System.Text;

namespace Syrovio.T4TField.Maui.Pages
{
    public class FlyoutMenuPage : ContentPage
    {
        #region Private
        /// <summary>
        /// Used only by GoToPage, which hands it a page type, null parameters and true.
        /// </summary>
        readonly INavigationService _navigationService;
        readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Not injected like the others but resolved from IoCProvider in the constructor, so
        /// IAppInfo must be registered before this page is created.
        /// </summary>
        readonly IAppInfo _appInfo;
        /// <summary>
        /// Supplies the application version string written into the feedback email body.
        /// </summary>
        readonly IInfoUtils _infoUtils;

        #endregion

        #region Properties
        public ObservableCollection<ListItemView> MenuItems { get; set; }
        #endregion

        public FlyoutMenuPage(INavigationService navigationService, IUserDialogs userDialogs, IInfoUtils infoUtils)
        {
            _navigationService = navigationService;
            _userDialogs = userDialogs;
            _infoUtils = infoUtils;

            _appInfo = IoCProvider.Resolve<IAppInfo>();

            // The weak messenger does not keep this page alive through the registration; each
            // language change rebuilds the entire content tree rather than updating titles in
            // place.
            WeakReferenceMessenger.Default.Register<LanguageChangedMessage>(this, (recipient, message) =>
            {
                LoadMenuItems();
            });

            // Initial build; without it the page would stay empty until the first language change
            // arrives.
            LoadMenuItems();
        }

        /// <summary>
        /// Each LocalizedString's Localized value is read once here, so titles are fixed snapshots
        /// until the next call. Calling it again discards every previous row view and command and
        /// creates new ones.
        /// </summary>
        public void LoadMenuItems()
        {
            var title = new LocalizationResourceManager.Maui.LocalizedString(() => AppResources.Menu ?? "");
            var protection = new LocalizationResourceManager.Maui.LocalizedString(() => AppResources.F_BMMenuProtection ?? "");
            var sendFeedback = new LocalizationResourceManager.Maui.LocalizedString(() => AppResources.F_SendFeedback ?? "");
            var shareApp = new LocalizationResourceManager.Maui.LocalizedString(() => AppResources.F_ShareApp ?? "");
            var changeLanguage = new LocalizationResourceManager.Maui.LocalizedString(() => AppResources.F_ChangeLanguage ?? "");
            var onlineServices = new LocalizationResourceManager.Maui.LocalizedString(() => AppResources.F_OnlineServices ?? "");
            var about = new LocalizationResourceManager.Maui.LocalizedString(() => AppResources.About ?? "");
            var settings = new LocalizationResourceManager.Maui.LocalizedString(() => AppResources.Settings ?? "");

            Title = title.Localized;

            // Navigation rows wrap async void handlers in Command, so the command returns before
            // navigation finishes. The feedback and share rows use AsyncRelayCommand over
            // Task-returning methods, which awaits them.
            ListItemView protectionButton = new ListItemView
            {
                Title = protection.Localized,
                IsSelectable = false,
                IconImage = "oem_key_list_menu.png",
                ClickItemCommand = new Command(ProtectionButtonCommandExecute),
                HasArrow = true,
            };

            ListItemView sendFeedbackButton = new ListItemView
            {
                Title = sendFeedback.Localized,
                IsSelectable = false,
                IconImage = "mail.png",
                ClickItemCommand = new AsyncRelayCommand(OpenSendFeedbackCommandExecute),
                HasArrow = false,
            };

            ListItemView shareAppButton = new ListItemView
            {
                Title = shareApp.Localized,
                IsSelectable = false,
                IconImage = "share.png",
                ClickItemCommand = new AsyncRelayCommand(ShareAppButtonCommandExecute),
                HasArrow = false,
            };

            ListItemView changeLanguageButton = new ListItemView
            {
                Title = changeLanguage.Localized,
                IsSelectable = false,
                IconImage = "languages.png",
                ClickItemCommand = new Command(ChangeLanguageCommandExecute),
                HasArrow = true,
            };

            ListItemView onlineServiceButton = new ListItemView
            {
                Title = onlineServices.Localized,
                IsSelectable = false,
                IconImage = "refresh.png",
                ClickItemCommand = new Command(OnlineServiceButtonCommandExecute),
                HasArrow = true,
            };

            ListItemView aboutButton = new ListItemView
            {
                Title = about.Localized,
                IsSelectable = false,
                IconImage = "about.png",
                ClickItemCommand = new Command(AboutButtonCommandExecute),
                HasArrow = true,
            };

            // Insertion order is the on-screen order from top to bottom; zero spacing keeps the
            // rows flush against each other.
            var stackMenu = new StackLayout { Spacing = 0 };
            stackMenu.Children.Add(protectionButton);
            stackMenu.Children.Add(sendFeedbackButton);
            stackMenu.Children.Add(shareAppButton);
            stackMenu.Children.Add(changeLanguageButton);
            stackMenu.Children.Add(onlineServiceButton);
            stackMenu.Children.Add(aboutButton);

            var label = new Label
            {
                Text = Version,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Styles.SecondaryDarkTextColor,
            };

            var image = new Image
            {
                Source = "syrovio_header.png",
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 60,
                Margin = 10,
            };

            // Row 0 sizes to the header image, rows 1 and 3 are fixed one-unit dividers, row 2
            // takes all remaining height for the menu, and row 4 is a fixed 40-unit band for the
            // version label.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength (1) },
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength (1) },
                    new RowDefinition { Height = new GridLength (40)}
                }
            };

            BoxView topLine = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Styles.DarkGray,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            BoxView bottomLine = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Styles.DarkGray,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // Arguments are view, column, row; every element sits in column 0 at the row index
            // matching the definitions above.
            grid.Add(image, 0, 0);
            grid.Add(topLine, 0, 1);
            grid.Add(stackMenu, 0, 2);
            grid.Add(bottomLine, 0, 3);
            grid.Add(label, 0, 4);

            // Wrapping the grid in a ContentView gives the whole flyout a single background colour
            // behind the rows and dividers.
            Content = new ContentView
            {
                Content = grid,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Styles.MainMenuBackGround
            };

            Content.BackgroundColor = Styles.MainMenuBackGround;
        }

        /// <summary>
        /// Recomputed on each read from the resolved app info; for example, name "Field" and
        /// version "2.1" yields "Field v2.1".
        /// </summary>
        public string Version
        {
            get
            {
                var appname = string.Empty;
                return $"{_appInfo.Name} v{_appInfo.Version}{appname}";
            }
        }

        /// <summary>
        /// Like the other navigation handlers, this is async void, so an exception from GoToPage is
        /// not returned to the Command that invoked it.
        /// </summary>
        public async void ProtectionButtonCommandExecute()
        {
            await GoToPage(typeof(Syrovio.T4TField.Maui.Pages.Protection.ProtectionView));
        }
        
        public async void AboutButtonCommandExecute()
        {
            await GoToPage(typeof(AboutView));
        }

        public async void SettingsButtonCommandExecute()
        {
            await GoToPage(typeof(EnableNfcView));
        }

        public async void ChangeLanguageCommandExecute()
        {
            await GoToPage(typeof(Pages.ChangeLanguage.LanguageView));
        }

        public async void OnlineServiceButtonCommandExecute()
        {
            await GoToPage(typeof(Pages.OnlineService.OnlineServiceManagerView));
        }

        /// <summary>
        /// The flyout closes only after navigation has completed. If NavigateToPageAsync throws,
        /// CloseFlyoutMenu is skipped and the menu stays open.
        /// </summary>
        private async Task GoToPage(Type pageType)
        {
            await _navigationService.NavigateToPageAsync(pageType, null, true);
            CloseFlyoutMenu();
        }

        /// <summary>
        /// Builds two blocks, each a platform label, a store link and a blank line, then opens the
        /// system share sheet with that text and a localized dialog title.
        /// </summary>
        private async Task ShareAppButtonCommandExecute()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Android:");
                sb.Append("\n");
                sb.Append("https://play.google.com/store/apps/details?id=com.syrovio.t4tfield ");                
                sb.Append("\n");
                sb.Append("\n");
                sb.Append("iPhone:");
                sb.Append("\n");
                sb.Append("http://itunes.apple.com/app/idYOUR_APP_STORE_ID");                
                sb.Append("\n");
                sb.Append("\n");

                await Share.Default.RequestAsync(new ShareTextRequest
                {
                    Text = sb.ToString(),
                    Title = AppResources.F_ShareApp_DialogTitle,
                });
            }
            catch (Exception)
            {
                await _userDialogs.AlertAsync(AppResources.F_EmailConfigurationNeeded);
            }

            // Outside the try block, so the flyout closes after a successful share and after the
            // alert alike.
            CloseFlyoutMenu();
        }

        /// <summary>
        /// Body layout: a localized prompt, three line breaks that leave space for typing, a dashed
        /// separator, a reminder, then "label: value" lines for app version, idiom, platform, model
        /// and OS version. For example, a phone running Android produces lines such as "Platform:
        /// Android".
        /// </summary>
        private async Task OpenSendFeedbackCommandExecute()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(AppResources.F_SendFeedback_Describe);
                sb.Append("\n");
                sb.Append("\n");
                sb.Append("\n");
                sb.Append("---------------");
                sb.Append("\n");
                sb.Append(AppResources.F_SendFeedback_Reminder);
                sb.Append("\n");
                sb.Append("\n");
                sb.Append("\n");
                sb.Append(AppResources.F_SendFeedback_AppVersion);
                sb.Append(": ");
                sb.Append(_infoUtils.GetAppVersion());
                sb.Append("\n");
                sb.Append(AppResources.F_SendFeedback_Idiom);
                sb.Append(": ");
                sb.Append(DeviceInfo.Idiom);
                sb.Append("\n");
                sb.Append(AppResources.F_SendFeedback_Platform);
                sb.Append(": ");
                sb.Append(DeviceInfo.Platform);
                sb.Append("\n");
                sb.Append(AppResources.F_SendFeedback_Model);
                sb.Append(": ");
                sb.Append(DeviceInfo.Model);
                sb.Append("\n");
                sb.Append(AppResources.F_SendFeedback_OsVersion);
                sb.Append(": ");
                sb.Append(DeviceInfo.Version);
                sb.Append("\n");
                sb.Append("\n");

                // When composing is unsupported, nothing is sent and no alert is shown; control
                // simply falls through to closing the menu.
                if (Email.Default.IsComposeSupported)
                {
                    string subject = AppResources.F_SendFeedback_Subject;
                    // The recipient address comes from the localized resources, so it can differ
                    // by language.
                    string[] recipients = new[] { AppResources.F_SendFeedback_To };

                    var message = new EmailMessage
                    {
                        Subject = subject,
                        Body = sb.ToString(),
                        BodyFormat = EmailBodyFormat.PlainText,
                        To = new List<string>(recipients),
                    };

                    // Opens a draft in the device's mail app; the user still has to send it from
                    // there.
                    await Email.Default.ComposeAsync(message);
                }
            }
            catch (Exception ex)
            {
                Logger.TaggedError("SendFeedback", ex.Message);
                await _userDialogs.AlertAsync(AppResources.F_EmailConfigurationNeeded);
            }

            CloseFlyoutMenu();
        }

        /// <summary>
        /// Works only when the application's main page is a FlyoutPage; with any other root page
        /// the pattern match fails and the call does nothing.
        /// </summary>
        private void CloseFlyoutMenu()
        {
            if (Application.Current.MainPage is FlyoutPage flyoutPage)
            {
                flyoutPage.IsPresented = false;
            }
        }
    }
}
