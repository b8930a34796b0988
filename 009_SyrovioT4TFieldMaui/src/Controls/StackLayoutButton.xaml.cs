/*
 * Shows a tappable control whose overlay boxes reflect an enabled and a selected state, and whose
 * command forwards to a child command. Two sources drive the same overlays. Assigning ButtonData
 * copies its IsEnabled and IsSelected onto DisabledBox and SelectedBox, while IsBtnEnabled and
 * IsFeatureSelected each set one box directly, so whichever value changed last decides what is
 * visible. The generated ExecuteCommand runs OnExecute, which calls the current ButtonData's
 * ChildCommand.
 */
using CommunityToolkit.Mvvm.Input;

namespace Syrovio.T4TField.Maui.Controls;

public partial class StackLayoutButton : ContentView
{
    public static readonly BindableProperty ButtonDataProperty = BindableProperty.Create(
    propertyName: nameof(ButtonData),
    returnType: typeof(ImageButton),
    declaringType: typeof(StackLayoutButton),
    validateValue: null,
    defaultBindingMode: BindingMode.OneWay,
    propertyChanged: (bindable, oldValue, newValue) =>
    {
        // Both values arrive as object; a null passes through the cast, and the handler returns
        // early for it.
        OnCommandPropertyChanged(bindable, (ImageButton)oldValue, (ImageButton)newValue);
    });

    public ImageButton ButtonData
    {
        get => (ImageButton)GetValue(ButtonDataProperty);
        set => SetValue(ButtonDataProperty, value);
    }

    private static void OnCommandPropertyChanged(BindableObject bindable, ImageButton oldValue, ImageButton newValue)
    {
        StackLayoutButton control = (StackLayoutButton)bindable;
        // Clearing ButtonData leaves both overlays as they were instead of resetting them.
        if (newValue == null)
        {
            return;
        }
        // The overlay is the inverse of the flag, so IsEnabled false shows DisabledBox.
        if (newValue.IsEnabled == true)
        {
            control.DisabledBox.IsVisible = false;
        }
        else
        {
            control.DisabledBox.IsVisible = true;
        }
        if (newValue.IsSelected == true)
        {
            control.SelectedBox.IsVisible = true;
        }
        else
        {
            control.SelectedBox.IsVisible = false;
        }
    }

    public static readonly BindableProperty IsBtnEnabledProperty = BindableProperty.Create(
    propertyName: nameof(IsBtnEnabled),
    returnType: typeof(bool),
    declaringType: typeof(StackLayoutButton),
    defaultValue: true,
    defaultBindingMode: BindingMode.TwoWay,
    propertyChanged: (bindable, value, newValue) =>
    {
        var control = (StackLayoutButton)bindable;
        if ((bool)newValue)
        {
            control.DisabledBox.IsVisible = false;
        }
        else
        {
            control.DisabledBox.IsVisible = true;
        }
    });

    public bool IsBtnEnabled
    {
        get => (bool)GetValue(IsBtnEnabledProperty);
        set => SetValue(IsBtnEnabledProperty, value);
    }

    public static readonly BindableProperty IsFeatureSelectedProperty = BindableProperty.Create(
    propertyName: nameof(IsFeatureSelected),
    returnType: typeof(bool),
    declaringType: typeof(StackLayoutButton),
    defaultValue: false,
    defaultBindingMode: BindingMode.TwoWay,
    propertyChanged: (bindable, value, newValue) =>
    {
        var control = (StackLayoutButton)bindable;
        if ((bool)newValue)
        {
            control.SelectedBox.IsVisible = true;
        }
        else
        {
            control.SelectedBox.IsVisible = false;
        };
    });

    public bool IsFeatureSelected
    {
        get => (bool)GetValue(IsFeatureSelectedProperty);
        set => SetValue(IsFeatureSelectedProperty, value);
    }

    /// <summary>
    /// A plain property, not bindable; it reads and writes the Text element's color directly, so it
    /// cannot be a binding target.
    /// </summary>
    public Microsoft.Maui.Graphics.Color TextColor
    {
        set => Text.TextColor = value;
        get => Text.TextColor;
    }

    public StackLayoutButton()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The toolkit generates an ExecuteCommand property from this method, dropping the On prefix.
    /// </summary>
    [RelayCommand]
    private void OnExecute()
    {
        // If ButtonData has no ChildCommand, a tap does nothing; otherwise the child command
        // always receives a null parameter.
        if (ButtonData.ChildCommand != null)
        {
            ButtonData.ChildCommand.Execute(null);
        }
    }
}
