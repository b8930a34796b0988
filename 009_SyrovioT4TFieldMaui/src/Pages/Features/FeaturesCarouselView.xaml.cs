/*
 * Hosts a carousel of feature views and keeps the astro-based dimming view in it only while
 * astro-based mode is selected. While the view is shown, it listens for astro dim mode messages.
 * On each message it returns the carousel to the first item. In advanced mode it then adds the
 * astro view or removes it.
 */
using Syrovio.T4TFieldBackend;

namespace Syrovio.T4TField.Maui.Pages.Features;

using CarouselView.Abstractions;
using CommunityToolkit.Mvvm.Messaging;
using Syrovio.T4TField.Messaging.Events;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Pages.Features.SubFeatures;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FeaturesCarouselView: SelectableView
{
    private readonly FeaturesCarouselViewModel _featuresCarouselViewModel;
    public FeaturesCarouselView(FeaturesCarouselViewModel featuresCarouselViewModel)
    {
        InitializeComponent();
        BindingContext = featuresCarouselViewModel;
        _featuresCarouselViewModel = featuresCarouselViewModel;

    }

    private void OnChangeAstroDimMode(SelectedAstroModeEvent ev)
    {
        if(ev.Mode == AstroDimMode.AstroBased)
        {
            FeaturesCarousel.Position = 0;
            // The index check stops a repeated AstroBased message from adding a second astro view.
            if(IsAdvancedMode && IndexOfAstroView() < 0)
            {
                FeaturesCarousel.ItemsSource.Add(IoCProvider.Resolve<AstroDimAstroBasedView>());
            }                
        }
        else if (ev.Mode == AstroDimMode.TimeBased)
        {
            FeaturesCarousel.Position = 0;
            if (IsAdvancedMode)
            {
                var astroIndex = IndexOfAstroView();
                // A result of -1 means no astro view is present, so a repeated TimeBased message
                // removes nothing.
                if (astroIndex >= 0)
                {
                    FeaturesCarousel.ItemsSource.RemoveAt(astroIndex);
                }
            }
        }
    }

  
    protected override void OnDisappearing()
    {
        WeakReferenceMessenger.Default.Unregister<SelectedAstroModeEvent>(this);
        base.OnDisappearing();
        
    }
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
    }

    /// <summary>
    /// Returns -1 when no carousel item is an AstroDimAstroBasedView.
    /// </summary>
    private int IndexOfAstroView() =>
        FeaturesCarousel.ItemsSource.Cast<object>().ToList().FindIndex(item => item is AstroDimAstroBasedView);

    private void OnChidAddedd()
    {
        
    }

    protected override void OnAppearing()
    {
        // Registering here and unregistering in OnDisappearing delivers messages only while the
        // view is shown and keeps one registration at a time.
        WeakReferenceMessenger.Default.Register<SelectedAstroModeEvent>(this, (r, m) => { OnChangeAstroDimMode(m); });
        base.OnAppearing();
    }
}
