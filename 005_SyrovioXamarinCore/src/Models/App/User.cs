/*
 * Plain name and company pair with no persistence attributes or logic.
 */
namespace Syrovio.Xamarin.Core.Models.App
{
    public class User
    {
        public string Name { get; set; }
        public string Company { get; set; }
    }
}
