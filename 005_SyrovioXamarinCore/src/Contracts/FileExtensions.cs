/*
 * File-name suffixes, each including its leading dot, for the app's database, firmware, profile
 * and controller files.
 */
namespace Syrovio.Xamarin.Core.Contracts
{
    public static class FileExtensions
    {
        public const string DbExtension = ".osrambtdb";
        public const string LuxEyeDbExtension = ".luxeyedb";
        public const string FirmwareExtension = ".bin";
        public const string ProfileExtension = ".osrambtprofile";
        public const string ControllerExtension = ".osrambtcontroller";
    }
}
