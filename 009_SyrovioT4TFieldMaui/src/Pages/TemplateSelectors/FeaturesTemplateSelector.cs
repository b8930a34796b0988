/*
 * Maps feature view models to the views that render them in a templated list. Each DataTemplate is
 * created once in the constructor and reused for every item. OnSelectTemplate picks one by the
 * runtime type of the item.
 */
using Microsoft.Maui.Controls;
using Syrovio.T4TField.Maui.Pages.Features;
using Syrovio.T4TField.Maui.Pages.Features.SubFeatures;


namespace Syrovio.T4TField.Maui.Pages.TemplateSelectors;

public class FeaturesTemplateSelector : DataTemplateSelector
{
    readonly DataTemplate TuningFactorView;
    readonly DataTemplate AstroDIMView;
    readonly DataTemplate AstroDimAstroBasedView;
    readonly DataTemplate AstroDimInformationView;
    readonly DataTemplate ConstantLumenView;
    readonly DataTemplate LuminaireInfoView;

    public FeaturesTemplateSelector()
    {
        AstroDimAstroBasedView = new DataTemplate(typeof(AstroDimAstroBasedView));
        AstroDIMView = new DataTemplate(typeof(AstroDimView));
        AstroDimInformationView = new DataTemplate(typeof(AstroDimInformationView));
        TuningFactorView = new DataTemplate(typeof(TuningFactorView));
        ConstantLumenView = new DataTemplate(typeof(ConstantLumenView));
        LuminaireInfoView = new DataTemplate(typeof(LuminaireInfoView));
    }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // Matching uses type patterns, so a subclass of a listed view model gets that model's
        // template. The first matching arm wins, and any item of an unlisted type gets null.
        return item switch
        {
            AstroDimViewModel => AstroDIMView,
            AstroDimInformationViewModel => AstroDimInformationView,
            TuningFactorViewModel => TuningFactorView,
            AstroDimAstroBasedViewModel => AstroDimAstroBasedView,
            ConstantLumenViewModel => ConstantLumenView,
            LuminaireInfoViewModel => LuminaireInfoView,
            _ => null,
        };
    }
}
