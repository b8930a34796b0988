/*
 * Keys for themeable colours, implicitly numbered from 0 by declaration order, so inserting a key
 * shifts every later value.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum StyleColors
    {
        BrandMainColor,
        BrandSecondaryColor,
        WindowBackgroundColor,
        MainMenuBackgroundColor,
        DialogBackgroundColor,
        LvTvBackgroundColor,
        CellTextColor,
        CellBackBackgroundColor,
        ExpandedCellBackgroundColor,
        LvTvLineSeparatorColor,
        NavigationBarTextColor,
        NavigationBarTintColor,
        NavigationBarBackground,
        TabBarSelectedTabTintColor,
        TabBarUnselectedTabTintColor,
        TabBarBackGround,
        ToolBarTextColor,
        ToolBarTintColor,
        ToolBarBackground,
        /// <summary>
        /// The connection status indicator keys come in background and colour pairs for the
        /// offline, demo and online states.
        /// </summary>
        ConnectionStatusIndicatorBackground_OffLine,
        ConnectionStatusIndicatorColor_OffLine,
        ConnectionStatusIndicatorBackground_Demo,
        ConnectionStatusIndicatorColor_Demo,
        ConnectionStatusIndicatorBackground_OnLine,
        ConnectionStatusIndicatorColor_OnLine,
        ControlTextColor,
        ControlTintColor,
        ControlBackgroundColor,
        /// <summary>
        /// The button keys cover text, disabled text and tint; ButtonTintColor is the last key,
        /// with value 30.
        /// </summary>
        ButtonTextColor,
        ButtonDisabledTextColor,
        ButtonTintColor

    }
}
