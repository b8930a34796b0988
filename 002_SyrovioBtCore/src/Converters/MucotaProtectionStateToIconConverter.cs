/*
 * Picks the lock icon for a protection state. Free access shows Unlock while the admin password is
 * valid and Lock once it has expired, and the protected states use the Pwd variants.
 */
using System;
using System.Globalization;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Converters
{
    public class MucotaProtectionStateToIconConverter : BaseValueConverter<ProtectionStates, string>
    {
        protected override string Convert(ProtectionStates protectionState, Type targetType, object parameter, CultureInfo culture)
        {
            switch (protectionState)
            {
                case ProtectionStates.FreeAccessAdminPasswordValid:
                    return "Unlock.png";
                case ProtectionStates.FreeAccessAdminPasswordExpired:
                    return "Lock.png";
                // A known admin password, checked or not, shows the UnlockPwd icon.
                case ProtectionStates.ProtectedKnownAdminPassword:
                case ProtectionStates.ProtectedKnownAdminPasswordAndChecked:
                    return "UnlockPwd.png";
                case ProtectionStates.ProtectedUnknownAdminPassword:
                    return "LockPwd.png";
                // Any other state gives an empty file name.
                default:
                    return "";
            }
        }
    }
}
