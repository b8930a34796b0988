/*
 * Serves as a base for choosing a list item's DataTemplate: subclasses override SelectTemplate,
 * while this default returns null for every item.
 */
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    /// <summary>
    /// Pick a DataTemplate to style the layout on how an item should be shown in Listview.
    /// </summary>
    public class DataTemplateSelector
    {
        public virtual DataTemplate SelectTemplate(object item, BindableObject container)
        {
            return null;
        }
    }
}
