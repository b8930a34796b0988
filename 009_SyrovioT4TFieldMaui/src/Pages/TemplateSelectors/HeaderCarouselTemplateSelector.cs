/*
 * Chooses a carousel header template from the item's HeaderCarousel value. The template is looked
 * up once in the application resources at construction.
 */
using System;
using Microsoft.Maui.Controls;
using Syrovio.T4TField.Maui.Pages.Features;
using Syrovio.T4TField.Maui.Pages.Features.SubFeatures;


namespace Syrovio.T4TField.Maui.Pages.TemplateSelectors;

public class HeaderCarouselTemplateSelector : DataTemplateSelector
{
    public DataTemplate AstroModeTemplate { get; set; }


    public HeaderCarouselTemplateSelector()
    {
        // If the key is missing, or the resource is not a DataTemplate, AstroModeTemplate stays
        // null.
        App.Current.Resources.TryGetValue("AstroModeDataTemplate", out var astroModeDataTemplate);

        AstroModeTemplate = astroModeDataTemplate as DataTemplate;
    }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        try
        {
            var sObject = (HeaderCarouselObject)item;
            return sObject.type switch
            {
                HeaderCarousel.AstroMode => AstroModeTemplate,
                _ => throw new Exception("HeaderCarousel not found!"),
            };
        }
        catch 
        {

            // Every failure ends here and the original exception is discarded. This covers an item
            // that is not a HeaderCarouselObject, a null item, and an unmatched type.
            throw new Exception("HeaderCarousel not exist!");
        }        
    }
}

/// <summary>
/// Item shown in the header carousel; its type value decides which template is used.
/// </summary>
public class HeaderCarouselObject
{    
    public HeaderCarousel type { get; set; }

    public bool IsEditable { get; set; }

}
