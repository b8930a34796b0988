// Stand-in for CommunityToolkit.Maui.Core (popup event arguments).
using System;
using CommunityToolkit.Maui.Views;

namespace CommunityToolkit.Maui.Core
{
    /// <summary>Arguments of <see cref="Popup.Opened"/>.</summary>
    public class PopupOpenedEventArgs : EventArgs
    {
        public PopupOpenedEventArgs(Popup popup) => this.Popup = popup;

        /// <summary>The popup that was shown.</summary>
        public Popup Popup { get; }
    }

    /// <summary>Arguments of <see cref="Popup.Closed"/>.</summary>
    public class PopupClosedEventArgs : EventArgs
    {
        public PopupClosedEventArgs(object result) => this.Result = result;

        /// <summary>The value the popup was closed with.</summary>
        public object Result { get; }
    }
}
