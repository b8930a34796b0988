/*
 * A change-notifying object that also reports whether it has been modified.
 */
using System.ComponentModel;

namespace Syrovio.Xamarin.Core.Utils
{
    public interface IModifyProperty : INotifyPropertyChanged
    {
        bool IsModified { get; }
    }
}
