/*
 * Shows a XAML-built view whose bindings read from the view model passed to its constructor.
 */
namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

    using System.Runtime.CompilerServices;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

#nullable disable
public partial class AstroDimView : ContentView
{
    public AstroDimView(
        AstroDimViewModel astroDimViewModel)
    {
        InitializeComponent();
        // Child controls inherit this context.
        BindingContext = astroDimViewModel;
    }
}
