using System;

using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Common.Controls
{
    // This is a simple interface which will allow us to eliminate dependency on XAML when resolving templates.
    public interface ITemplateSelector
    {
        DataTemplate GetTemplate(Type getType);
    }
}
