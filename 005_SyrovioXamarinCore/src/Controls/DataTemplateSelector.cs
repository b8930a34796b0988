/*
 * Base for choosing a template per item: subclasses override SelectTemplate, and the base returns
 * null for every item.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
{
    public class DataTemplateSelector
    {
        // ReSharper disable once UnusedParameter.Global
        public virtual DataTemplate SelectTemplate(object item, BindableObject container)
        {
            return null;
        }
    }
}
