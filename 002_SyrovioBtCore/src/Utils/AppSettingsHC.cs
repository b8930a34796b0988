using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Bt.Core.Utils
{
    /// <summary>
    /// Default bluetooth scanning settings
    /// </summary>
    public static class AppSettingsHC
    {
        public static class BleScan
        {
            /// <summary>
            /// Start periodical scan when entering the device view
            /// </summary>
            public static bool StartScanWhenEnterOnInterface = true;

            /// <summary>
            /// Start periodical BT scanning at start
            /// </summary>
            public static bool PeriodicalBtScanAutomaticStart = true;

            /// <summary>
            /// Scan mode for bluetooth LE scanning during periodical scanning
            /// </summary>
            public static ScanMode BtScanMode = ScanMode.LowPower;

            /// <summary>
            /// Bluetooth scan interval, how much time is allocated for single periodic bluetooth scan by the plugin
            /// </summary>
            public static int BtScanTmeInS = 10;

            /// <summary>
            /// Time between two scan operations during periodic scanning
            /// </summary>
            public static int BtScanIntervalInS = 5;
        }

        public static class MucotaSets
        {
            /// <summary>
            /// Start periodical scan when entering the device view
            /// </summary>
            public static bool StartScanWhenEnterOnInterface = true;

            /// <summary>
            /// Start periodical BT scanning at start
            /// </summary>
            public static bool PeriodicalBtScanAutomaticStart = true;

            /// <summary>
            /// Scan mode for bluetooth LE scanning during periodical scanning
            /// </summary>
            public static ScanMode BtScanMode = ScanMode.LowPower;

            /// <summary>
            /// Bluetooth scan interval, how much time is allocated for single periodic bluetooth scan by the plugin
            /// </summary>
            public static int BtScanTmeInS = 20;

            /// <summary>
            /// Time between two scan operations during periodic scanning
            /// </summary>
            public static int BtScanIntervalInS = 10;
        }
    }
}
