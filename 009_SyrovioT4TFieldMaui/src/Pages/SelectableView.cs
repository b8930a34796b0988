/*
 * Base view that adds four bindable properties shared by feature screens: a switch command, an
 * advanced-mode flag, the list of feature buttons and the selected feature type. Each CLR property
 * only reads or writes its BindableProperty, so values can be set from XAML or bound to a view
 * model, and BindableObject raises the change notifications.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Controls;
using Syrovio.T4TFieldBackend;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Syrovio.T4TField.Maui.Pages
{
    public class SelectableView : BaseView
    {
        /// <summary>
        /// The field's name differs from the registered property name; bindings and styles use
        /// "SwitchCommand", the name given by nameof.
        /// </summary>
        public static readonly BindableProperty SwitchCommandCommandProperty =
            BindableProperty.Create(nameof(SwitchCommand), typeof(ICommand), typeof(SelectableView));

        public static readonly BindableProperty IsAdvancedModeProperty =
            BindableProperty.Create(nameof(IsAdvancedMode), typeof(bool), typeof(SelectableView), false);

        /// <summary>
        /// There is no default value, so the list is null until it is set or bound.
        /// </summary>
        public static readonly BindableProperty ListOfFeaturesProperty =
            BindableProperty.Create(nameof(ListOfFeatures), typeof(ObservableCollection<Controls.FeatureInfoButton>), typeof(SelectableView));

        /// <summary>
        /// Defaults to default(FeatureType), the enum's zero value.
        /// </summary>
        public static readonly BindableProperty SelectedFeatureProperty =
            BindableProperty.Create(nameof(SelectedFeature), typeof(FeatureType),
                typeof(SelectableView), default(FeatureType));

        public ICommand SwitchCommand
        {
            get => (ICommand)GetValue(SwitchCommandCommandProperty);
            set => SetValue(SwitchCommandCommandProperty, value);
        }

        public bool IsAdvancedMode
        {
            get => (bool)GetValue(IsAdvancedModeProperty);
            set => SetValue(IsAdvancedModeProperty, value);
        }
        public ObservableCollection<Controls.FeatureInfoButton> ListOfFeatures
        {
            get => (ObservableCollection<Controls.FeatureInfoButton>)GetValue(ListOfFeaturesProperty);
            set => SetValue(ListOfFeaturesProperty, value);
        }
        public FeatureType SelectedFeature
        {
            get => (FeatureType)GetValue(SelectedFeatureProperty);
            // The setter only calls SetValue; change notification comes from BindableObject, not
            // from extra code here.
            set
            {
                SetValue(SelectedFeatureProperty, value);
            }
        }
    }
}
