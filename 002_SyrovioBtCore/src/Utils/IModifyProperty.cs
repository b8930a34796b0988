using System.ComponentModel;

namespace Syrovio.Bt.Core.Utils
{
    /// <summary>
    /// Interface that tells if the property is modified
    /// </summary>
    public interface IModifyProperty : INotifyPropertyChanged
    {
        //Tell if the property value has changed
        bool IsModified { get; }
    }
}
