// Stand-in for CommunityToolkit.Maui (Popup): a view shown over the current page until it is closed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Views
{
    /// <summary>
    /// A view shown over a page. Open popups stand in <see cref="OpenPopups"/>, the newest last,
    /// so that a host can render them; <see cref="Close(object)"/> ends the task that showed it.
    /// </summary>
    public class Popup : ContentView
    {
        private static readonly List<Popup> openPopups = new List<Popup>();

        private TaskCompletionSource<object> closed;

        /// <summary>The popups now shown, the newest last.</summary>
        public static IReadOnlyList<Popup> OpenPopups => openPopups;

        /// <summary>Whether a tap beside the popup closes it.</summary>
        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

        /// <summary>The size the popup asks for.</summary>
        public Size Size { get; set; }

        /// <summary>Raised when the popup has been shown.</summary>
        public event EventHandler<PopupOpenedEventArgs> Opened;

        /// <summary>Closes the popup with no result.</summary>
        public void Close() => this.Close(null);

        /// <summary>Closes the popup; <paramref name="result"/> ends the task that showed it.</summary>
        public void Close(object result)
        {
            if (!openPopups.Remove(this))
            {
                return;
            }

            this.closed?.TrySetResult(result);
        }

        internal Task<object> Open(Page page)
        {
            this.Parent ??= page;
            this.closed = new TaskCompletionSource<object>();
            openPopups.Add(this);
            this.Opened?.Invoke(this, new PopupOpenedEventArgs());
            return this.closed.Task;
        }
    }
}
