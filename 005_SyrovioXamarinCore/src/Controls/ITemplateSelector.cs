/*
 * Returns the Xamarin.Forms DataTemplate chosen for a given Type.
 */
using System;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Controls
{
    public interface ITemplateSelector
    {
        DataTemplate GetTemplate(Type getType);
    }
}
