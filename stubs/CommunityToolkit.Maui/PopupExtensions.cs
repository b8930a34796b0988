// Stand-in for CommunityToolkit.Maui (Page.ShowPopupAsync).
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Views
{
    /// <summary>Shows popups over a page.</summary>
    public static class PopupExtensions
    {
        /// <summary>Shows <paramref name="popup"/> over <paramref name="page"/>; the task ends with the value it is closed with.</summary>
        public static Task<object> ShowPopupAsync(this Page page, Popup popup) => popup.Open(page);
    }
}
