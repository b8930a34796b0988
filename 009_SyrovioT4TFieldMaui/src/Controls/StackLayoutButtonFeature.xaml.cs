/*
 * A reusable view that shows one feature button and marks its state with two overlay elements:
 * DisabledBox is shown when the button is disabled and SelectedBox when it is selected. The state
 * can arrive as a whole ButtonData object, read from its IsEnabled and IsSelected flags, or
 * through the separate IsBtnEnabled and IsFeatureSelected properties. Both routes set the same two
 * overlays, so whichever changed last decides what is shown. A generated command passes taps on to
 * the ChildCommand of the current ButtonData.
 */
using CommunityToolkit.Mvvm.Input;
using LocalizationResourceManager.Maui;
using System.Runtime.CompilerServices;
using Color=Microsoft.Maui.Graphics.Color;

namespace Syrovio.T4TField.Maui.Controls;

/// <summary> 
/// Interaction logic for Controls.StackLayoutButtonFeature.xaml
/// </summary> 
public partial class StackLayoutButtonFeature : ContentView
{
    public ImageButton ButtonData
    {
        get
        {
            return (ImageButton)GetValue(ButtonDataProperty);
        }
        set
        {
            SetValue(ButtonDataProperty, value);
        }
    }

    public static readonly BindableProperty ButtonDataProperty =
        BindableProperty.Create(nameof(ButtonData), typeof(ImageButton), typeof(StackLayoutButtonFeature), null, BindingMode.OneWay, null,
            (bindable, oldValue, newValue) => OnCommandPropertyChanged(bindable, (ImageButton)oldValue, (ImageButton)newValue));

    /// <summary>
    /// Only reads the flags at the moment ButtonData is assigned, so later changes to the same
    /// object's IsEnabled or IsSelected are not shown. A null new value leaves both overlays as
    /// they were.
    /// </summary>
    static void OnCommandPropertyChanged(BindableObject bindable, ImageButton oldValue, ImageButton newValue)
    {
        StackLayoutButtonFeature stackLayout = (StackLayoutButtonFeature)bindable;

        if (newValue == null)
            return;

        if (newValue.IsEnabled)
        {
            stackLayout.DisabledBox.IsVisible = false;
        }
            
        else
        {
            stackLayout.DisabledBox.IsVisible = true;
        }

        if (newValue.IsSelected)
        {
            stackLayout.SelectedBox.IsVisible = true;
        }
        else
        {
            stackLayout.SelectedBox.IsVisible = false;
        }
    }

    public bool IsBtnEnabled
    {
        get
        {
            return (bool)GetValue(IsBtnEnabledProperty);
        }
        set
        {
            SetValue(IsBtnEnabledProperty, value);
        }
    }

    public bool IsFeatureSelected
    {
        get
        {
            return (bool)GetValue(IsFeatureSelectedProperty);
        }
        set
        {
            SetValue(IsFeatureSelectedProperty, value);
        }
    }

    /// <summary>
    /// The change callback runs only when the value actually changes, so the default of true leaves
    /// DisabledBox as the XAML sets it until the value becomes false.
    /// </summary>
    public static readonly BindableProperty IsBtnEnabledProperty =
        BindableProperty.Create(nameof(IsBtnEnabled), typeof(bool), typeof(StackLayoutButtonFeature), true, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            StackLayoutButtonFeature stackLayout = (StackLayoutButtonFeature)bindable;

            if ((bool)newValue)
            {
                stackLayout.DisabledBox.IsVisible = false;
            }

            else
            {
                stackLayout.DisabledBox.IsVisible = true;
            }
        });

    public static readonly BindableProperty IsFeatureSelectedProperty =
        BindableProperty.Create(nameof(IsFeatureSelected), typeof(bool), typeof(StackLayoutButtonFeature), false, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            StackLayoutButtonFeature stackLayout = (StackLayoutButtonFeature)bindable;

            if ((bool)newValue)
            {
                stackLayout.SelectedBox.IsVisible = true;
            }
            else
            {
                stackLayout.SelectedBox.IsVisible = false;
            }
        });


    /// <summary>
    /// Not a bindable property: reads and writes go straight to the Text element's colour, so
    /// bindings cannot target it.
    /// </summary>
    public Color TextColor
    {
        get => Text.TextColor;
        set
        {
            Text.TextColor = value;
        }
    }

    /// <summary>
    /// Calls ChildCommand with a null parameter, and only if ChildCommand is set; with no
    /// ButtonData assigned, btn is null.
    /// </summary>
    [RelayCommand]
    void OnExecute()
    {
        ImageButton btn = ButtonData;

        if (btn.ChildCommand != null)
            btn.ChildCommand.Execute(null);
    }

    public StackLayoutButtonFeature()
    {
        InitializeComponent();
    }
}
