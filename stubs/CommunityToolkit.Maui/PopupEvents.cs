// Stand-in for CommunityToolkit.Maui.Core (popup event arguments).
using System;
using CommunityToolkit.Maui.Views;

namespace CommunityToolkit.Maui.Core
{
    /// <summary>Arguments of <see cref="Popup.Opened"/>.</summary>
    public class PopupOpenedEventArgs : EventArgs
    {
    }
}
