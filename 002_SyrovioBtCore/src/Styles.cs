/*
 * Holds the app's colours, paddings and sizes for the views. Values defined as expression-bodied
 * properties look up the configured style through `IAppConfigurationService` on every read, so
 * they follow the current configuration. Static readonly fields are computed once, when the type
 * is first initialised. Because the service is resolved in a static field initialiser, `Styles`
 * must not be touched before that service is registered in the container.
 */
namespace Syrovio.Bt.Core
{
    using Contracts;
    using Models.Enums;
    using Utils;
    using Xamarin.Forms;

    public static class Styles
    {
        /// <summary>
        /// Resolved once, when the type initialises, and kept for the lifetime of the process;
        /// every configured colour below goes through it.
        /// </summary>
        readonly static IAppConfigurationService _appSettings = ServiceUtils.GetService<IAppConfigurationService>();

        /// <summary>
        /// Each read calls `GetColor` on the current `SettingStyle` with a key, so a changed style
        /// shows up on the next read without a restart.
        /// </summary>
        public static Color BrandMainColor => _appSettings.SettingStyle.GetColor(StyleColors.BrandMainColor);
        public static Color BrandSecondaryColor => _appSettings.SettingStyle.GetColor(StyleColors.BrandSecondaryColor);

        public static Color WindowBackground => _appSettings.SettingStyle.GetColor(StyleColors.WindowBackgroundColor);
        public static Color MainMenuBackground => _appSettings.SettingStyle.GetColor(StyleColors.MainMenuBackgroundColor);
        public static Color DialogBackground => _appSettings.SettingStyle.GetColor(StyleColors.DialogBackgroundColor);
        public static Color LvTvBackgroundColor => _appSettings.SettingStyle.GetColor(StyleColors.LvTvBackgroundColor);
        public static Color ExpandedCellBackground => _appSettings.SettingStyle.GetColor(StyleColors.ExpandedCellBackgroundColor);
        public static Color LvTvLineSeparatorColor => _appSettings.SettingStyle.GetColor(StyleColors.LvTvLineSeparatorColor);

        /// <summary>
        /// Navigation bar, tab bar and toolbar colours all come from the configured style, one key
        /// per property.
        /// </summary>
        public static Color NavigationBarTextColor => _appSettings.SettingStyle.GetColor(StyleColors.NavigationBarTextColor);
        public static Color NavigationBarTintColor => _appSettings.SettingStyle.GetColor(StyleColors.NavigationBarTintColor);
        public static Color NavigationBarBackground => _appSettings.SettingStyle.GetColor(StyleColors.NavigationBarBackground);

        public static Color TabBarSelectedTabTintColor => _appSettings.SettingStyle.GetColor(StyleColors.TabBarSelectedTabTintColor);
        public static Color TabBarUnselectedTabTintColor => _appSettings.SettingStyle.GetColor(StyleColors.TabBarUnselectedTabTintColor);
        public static Color TabBarBackGround => _appSettings.SettingStyle.GetColor(StyleColors.TabBarBackGround);

        //Home Tabs View ToolBars
        public static Color ToolBarTextColor => _appSettings.SettingStyle.GetColor(StyleColors.ToolBarTextColor);
        public static Color ToolBarTintColor => _appSettings.SettingStyle.GetColor(StyleColors.ToolBarTintColor);
        public static Color ToolBarBackground => _appSettings.SettingStyle.GetColor(StyleColors.ToolBarBackground);

        //Home Tabs View View Second ToolBar
        public static readonly Color ToolBar2Background = Color.FromRgb(128, 128, 128).MultiplyAlpha(0.75);

        public static readonly Color DebugBackground = Color.LightSteelBlue;

        //Connection Status Indicator
        public static Color ConnectionStatusIndicatorBackground_OffLine => _appSettings.SettingStyle.GetColor(StyleColors.ConnectionStatusIndicatorBackground_OffLine);
        /// <summary>
        /// Paired background and foreground colours for the offline, demo and online connection
        /// states, each read from the configured style.
        /// </summary>
        public static Color ConnectionStatusIndicatorColor_OffLine => _appSettings.SettingStyle.GetColor(StyleColors.ConnectionStatusIndicatorColor_OffLine);
        public static Color ConnectionStatusIndicatorBackground_Demo => _appSettings.SettingStyle.GetColor(StyleColors.ConnectionStatusIndicatorBackground_Demo);
        public static Color ConnectionStatusIndicatorColor_Demo => _appSettings.SettingStyle.GetColor(StyleColors.ConnectionStatusIndicatorColor_Demo);
        public static Color ConnectionStatusIndicatorBackground_OnLine => _appSettings.SettingStyle.GetColor(StyleColors.ConnectionStatusIndicatorBackground_OnLine);
        public static Color ConnectionStatusIndicatorColor_OnLine => _appSettings.SettingStyle.GetColor(StyleColors.ConnectionStatusIndicatorColor_OnLine);
        /// <summary>
        /// Builds a new 3-unit absolute `GridLength` on each read; it does not depend on the
        /// configuration.
        /// </summary>
        public static GridLength ConnectionStatusIndicatorHeight => new GridLength(3, GridUnitType.Absolute);


        /// <summary>
        /// The platform is checked once, at type initialisation. On Android the padding is 5 on all
        /// sides; elsewhere the left side gets 10 and top, right and bottom get 5 (`Thickness`
        /// takes left, top, right, bottom).
        /// </summary>
        public static readonly Thickness CellContentPadding = Device.RuntimePlatform == Device.Android ? new Thickness(5) : new Thickness(10, 5, 5, 5);
        /// <summary>
        /// Same as the header padding except for 15 on the right.
        /// </summary>
        public static readonly Thickness SelectableCellContentPadding = new Thickness(5, 5, 15, 5);
        public static readonly Thickness HeaderCellContentPadding = new Thickness(5, 5, 5, 5);
        /// <summary>
        /// Fixed greys given as 0–255 byte components, not taken from the configured style.
        /// </summary>
        public static readonly Color CellTitleColor = Color.FromRgb(208, 208, 208);
        public static readonly Color CellBackgroundColor = Color.FromRgb(224, 224, 224);


        public static readonly double CellTitleHeight = 50.0;

        public static readonly Color BlackColor = Color.FromRgb(0, 0, 0);
        /// <summary>
        /// `FromRgba` with doubles takes components from 0 to 1; this is black at 0.87 alpha.
        /// </summary>
        public static readonly Color MainDarkTextColor = Color.FromRgba(0.0, 0.0, 0.0, 0.87);
        /// <summary>
        /// Control and button colours are read from the configured style on each access.
        /// </summary>
        public static Color ControlTextColor => _appSettings.SettingStyle.GetColor(StyleColors.ControlTextColor);
        public static Color ControlTintColor => _appSettings.SettingStyle.GetColor(StyleColors.ControlTintColor);
        public static Color ControlBackgroundColor => _appSettings.SettingStyle.GetColor(StyleColors.ControlBackgroundColor);

        public static Color ButtonTextColor => _appSettings.SettingStyle.GetColor(StyleColors.ButtonTextColor);
        public static Color ButtonDisabledTextColor => _appSettings.SettingStyle.GetColor(StyleColors.ButtonDisabledTextColor);
        public static Color ButtonTintColor => _appSettings.SettingStyle.GetColor(StyleColors.ButtonTintColor);

        /// <summary>
        /// The same black as `MainDarkTextColor` with lower alpha: 0.54, 0.38 and 0.12 for
        /// secondary text, disabled text and dividers.
        /// </summary>
        public static readonly Color SecondaryDarkTextColor = Color.FromRgba(0.0, 0.0, 0.0, 0.54);
        public static readonly Color DisabledDarkTextColor = Color.FromRgba(0.0, 0.0, 0.0, 0.38);
        public static readonly Color DividerDarkColor = Color.FromRgba(0.0, 0.0, 0.0, 0.12);
        /// <summary>
        /// White with full alpha; the light variants below lower the alpha to 0.7, 0.5 and 0.12.
        /// </summary>
        public static readonly Color MainLightTextColor = Color.FromRgba(1, 1, 1, 1);
        public static readonly Color SecondaryLightTextColor = Color.FromRgba(1.0, 1.0, 1.0, 0.7);
        public static readonly Color DisabledLightTextColor = Color.FromRgba(1.0, 1.0, 1.0, 0.5);
        public static readonly Color DividerLightColor = Color.FromRgba(1.0, 1.0, 1.0, 0.12);
        public static readonly Color SliderWheelTextShadow = Color.FromRgb(233, 91, 13);
        public static readonly Color SliderWheelText = Color.FromRgb(233, 91, 13);
        public static readonly Color SelectableCheckMarkColor = Color.FromRgb(233, 91, 13);
        public static readonly Color DividerColor = Color.FromRgba(0.0, 0.0, 0.0, 0.87);
        public static readonly Color ActivityIndicatorColor = Color.FromRgba(0.0, 0.0, 0.0, 0.87);

        public static readonly Color TriggerZoneSelectedBackgroundColor = Color.Gray;
        public static readonly Color TriggerZoneUnselectedBackgroundColor = Color.LightGray;
        public static readonly Color TriggerZoneSelectedTextColor = Color.White;
        /// <summary>
        /// Static field initialisers run in textual order, so `MainDarkTextColor` above is already
        /// set here; moving this line above it would copy the field's default value instead.
        /// </summary>
        public static readonly Color TriggerZoneUnselectedTextColor = MainDarkTextColor;
        /// <summary>
        /// Unlike the `BrandMainColor` property, this copies the brand colour once at type
        /// initialisation, so later style changes do not reach it. The configured style must
        /// already be available when `Styles` first initialises.
        /// </summary>
        public static readonly Color TriggerZoneSameGroupNrTextColor = BrandMainColor;

        public static readonly Color GroupingBackgroundColor = Color.White;
        public static readonly Color GroupingBorderColor = Color.DarkGray;
        public static readonly Color GroupingSelectedBackgroundColor = Color.LightGray;
        public static readonly Color GroupingSelectedBorderColor = Color.DimGray;
        public static readonly Color GroupingIsNewBackgroundColor = Color.PowderBlue;

        /// <summary>
        /// These copy the grouping colours declared above; changing a grouping colour changes these
        /// device-list colours too.
        /// </summary>
        public static readonly Color DeviceListCellBackgroundColor = GroupingBackgroundColor;
        public static readonly Color DeviceListSelectedCellBackgroundColor = GroupingSelectedBackgroundColor;
        public static readonly Color DeviceListIdentifyCellBackgroundColor = Color.LightGreen;

        public static readonly Color ChartContainerBackground = Color.FromRgb(128, 128, 128);
        public static readonly Color ChartBackground = Color.White;
        public static readonly Color MainSeparatorLine = Color.DarkGray;

        /// <summary>
        /// The `Wd` background reuses the cell background; its border and selected colours mirror
        /// the grouping ones.
        /// </summary>
        public static readonly Color WdBackgroundColor = CellBackgroundColor;
        public static readonly Color WdBorderColor = Color.DarkGray;
        public static readonly Color WdSelectedBackgroundColor = Color.LightGray;
        public static readonly Color WdSelectedBorderColor = Color.DimGray;

        /// <summary>
        /// `Tg` colours have enabled and disabled pairs; the disabled background reuses the cell
        /// background.
        /// </summary>
        public static readonly Color TgTextColorEnable = Color.DimGray;
        public static readonly Color TgTextColorDisable = Color.DarkGray;
        public static readonly Color TgBackColorEnable = Color.LightGray;
        public static readonly Color TgBackColorDisable = CellBackgroundColor;
        /// <summary>
        /// Border colours equal the matching text colours.
        /// </summary>
        public static readonly Color TgBorderColorEnable = TgTextColorEnable;
        public static readonly Color TgBorderColorDisable = TgTextColorDisable;
        /// <summary>
        /// Diameter is an int while the border width is a double.
        /// </summary>
        public static readonly int TgDiameter = 38;
        public static readonly double TgBorderWith = 1;

        /// <summary>
        /// Parsed from hex once, at type initialisation.
        /// </summary>
        public static readonly Color SceneItemExternalBorder = Color.FromHex("#AEAEAE");
        public static readonly Color SceneItemBackgroundColor = Color.FromHex("#EEEEEE");
    }
}
