namespace Syrovio.T4TField.Maui
{
    /// <summary>
    /// The app's colours and sizes, for code and for XAML ({x:Static Styles.X}).
    /// </summary>
    public static class Styles
    {
        /// <summary>
        /// Height of the connection status row at the top of the pages.
        /// </summary>
        public static readonly GridLength ConnectionStatusIndicatorHeight = new GridLength(60);

        public static readonly Color SyrovioColor = Color.FromArgb("#0070B8");

        public static readonly Color SyrovioColorDisabled = Color.FromArgb("#9CC3DF");

        public static readonly Color MainDarkTextColor = Color.FromArgb("#333333");

        public static readonly Color SecondaryDarkTextColor = Color.FromArgb("#666666");

        public static readonly Color DarkGray = Color.FromArgb("#3D3E40");

        public static readonly Color BlackColor = Colors.Black;

        public static readonly Color White = Colors.White;

        public static readonly Color MainMenuBackGround = Color.FromArgb("#F2F2F2");

        public static readonly Color ActivityIndicatorColor = SyrovioColor;
    }
}
