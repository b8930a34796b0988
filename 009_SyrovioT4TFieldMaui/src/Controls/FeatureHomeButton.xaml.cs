/*
 * Keeps a feature tile's overlays in step with its data: assigning FeatureData refreshes the grey
 * cover, lock icon, selection marker and status icon in one pass, while the separate bindable
 * properties each refresh one overlay when bound on their own. A tap runs ExecuteCommand, which
 * hands off to the feature's child command only while IsBtnEnabled is true. The lock and status
 * handlers read FeatureData and the view's BindingContext, so they depend on those objects already
 * being set when their own value changes.
 */
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Microsoft.Maui.Controls;
using CommunityToolkit.Mvvm.Input;

namespace Syrovio.T4TField.Maui.Controls;

public partial class FeatureHomeButton : ContentView
{
    /// <summary>
    /// Unlike the other properties here, this one defaults to TwoWay binding; every change goes to
    /// OnCommandPropertyChanged, which redraws all overlays from the new object.
    /// </summary>
    public static readonly BindableProperty FeatureDataProperty = BindableProperty.Create(
    nameof(FeatureData),
    typeof(FeatureInfoButton),
    typeof(FeatureHomeButton),
    default,
    propertyChanged: (bindable, oldValue, newValue) =>
    {
        OnCommandPropertyChanged(bindable,(FeatureInfoButton)oldValue,(FeatureInfoButton)newValue);
    },
    defaultBindingMode: BindingMode.TwoWay);

    public FeatureInfoButton FeatureData
    {
        get => (FeatureInfoButton)GetValue(FeatureDataProperty);
        set => SetValue(FeatureDataProperty, value);
    }

    /// <summary>
    /// Defaults to true, so the cover stays hidden until false is bound. FeatureData's handler
    /// drives the same DisabledBox from IsAvailable, so whichever of the two changed last decides
    /// what is shown.
    /// </summary>
    public static readonly BindableProperty IsBtnEnabledProperty = BindableProperty.Create(
    nameof(IsBtnEnabled),
    typeof(bool),
    typeof(FeatureHomeButton),
    true,
    defaultBindingMode: BindingMode.OneWay,
    propertyChanged: (bindable, value, newValue) =>
    {
        var core = (FeatureHomeButton)bindable;
        bool boolValue = (bool)newValue;

        if (boolValue)
        {
            core.DisabledBox.IsVisible = false;
        }
        else
        {
            core.DisabledBox.IsVisible =true;
        }
    });

    public bool IsBtnEnabled
    {
        get => (bool)GetValue(IsBtnEnabledProperty);
        set => SetValue(IsBtnEnabledProperty, value);
    }

    #region OnClick

    /// <summary>
    /// NotLocked hides the lock image, and each lock kind shows its own icon taken from
    /// FeatureData; any other enum value leaves the image unchanged.
    /// </summary>
    public static readonly BindableProperty LockTypeProperty = BindableProperty.Create(
    nameof(LockType),
    typeof(ProtectionLock),
    typeof(FeatureHomeButton),
    default(ProtectionLock),
    defaultBindingMode: BindingMode.OneWay,
    propertyChanged: (bindable, value, newValue) =>
    {
        var core = (FeatureHomeButton)bindable;
        var lockImage = core.LockIconBox;

        switch ((ProtectionLock)newValue)
        {
            case ProtectionLock.None:
                lockImage.IsVisible = false;
                break;
            case ProtectionLock.Master:
                lockImage.Source = core.FeatureData.LockMasterIconLink;
                lockImage.IsVisible = true;
                break;
            case ProtectionLock.Service:
                lockImage.Source = core.FeatureData.LockServiceIconLink;
                lockImage.IsVisible = true;
                break;
        }
    });

    public ProtectionLock LockType
    {
        get => (ProtectionLock)GetValue(LockTypeProperty);
        set => SetValue(LockTypeProperty, value);
    }

    /// <summary>
    /// Only toggles visibility: the image source comes from SelectedIconLink through the data
    /// binding in the layout.
    /// </summary>
    public static readonly BindableProperty IsFeatureSelectedProperty = BindableProperty.Create(
    nameof(IsFeatureSelected), 
    typeof(bool), 
    typeof(FeatureHomeButton), 
    default(bool),
    defaultBindingMode: BindingMode.OneWay,
    propertyChanged: (bindable, value, newValue) =>
    {
        var core = (FeatureHomeButton)bindable;
        bool boolValue = (bool)newValue;

        if (boolValue)
        {
            core.SelectedBox.IsVisible = true;
        }
        else
        {
            core.SelectedBox.IsVisible = false;
        }
    });

    public bool IsFeatureSelected
    {
        get => (bool)GetValue(IsFeatureSelectedProperty);
        set => SetValue(IsFeatureSelectedProperty, value);
    }


    /// <summary>
    /// The toolkit generates ExecuteCommand from this method, dropping the On prefix, and the
    /// layout's tap gesture binds to that command. The child command gets this view as its
    /// parameter; a tap does nothing when there is no child command or IsBtnEnabled is false.
    /// </summary>
    [RelayCommand]
    public void OnExecute()
    {

        var command = FeatureData;
        if (command.ChildCommand != null  && IsBtnEnabled)
        {
            command.ChildCommand.Execute(this);
        }
    }

    #endregion

    public FeatureHomeButton()
    {
        // Creates the named elements such as DisabledBox and LockIconBox that every property
        // handler writes to.
        InitializeComponent();
    }

    /// <summary>
    /// A plain property rather than a bindable one, so it can't be a binding target; it reads and
    /// writes the label's color directly.
    /// </summary>
    public Color TextColor
    {
        get => Text.TextColor;
        set => Text.TextColor = value;  
    }


    /// <summary>
    /// The new value itself is ignored. The handler casts the view's BindingContext to
    /// FeatureInfoButton and switches on its FeatureInfo.Status, loading the error or warning icon
    /// from file or hiding the image for None.
    /// </summary>
    public static readonly BindableProperty FeatureStatusProperty = BindableProperty.Create
        (nameof(FeatureStatus), 
        typeof(FeatureStatus),
        typeof(FeatureHomeButton),
        default(FeatureStatus),
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: (bindable, value, newValue) =>
        {
            var core = (FeatureHomeButton)bindable;
            var result = (FeatureInfoButton)core.BindingContext;
            switch (result.FeatureInfo.Status)
            {
                case Syrovio.TFTBackend.DataModel.Feature.Contracts.FeatureStatus.Error:
                    core.FeatureStatus.Source = ImageSource.FromFile(result.ErrorIconLink);
                    core.FeatureStatus.IsVisible = true;
                    break;
                case Syrovio.TFTBackend.DataModel.Feature.Contracts.FeatureStatus.None:
                    core.FeatureStatus.IsVisible = false;
                    break;
                case Syrovio.TFTBackend.DataModel.Feature.Contracts.FeatureStatus.Warning:
                    core.FeatureStatus.Source = ImageSource.FromFile(result.WarningIconLink);
                    core.FeatureStatus.IsVisible = true;
                    break;
            }
        });


    /// <summary>
    /// Applies the same overlay rules as the single-property handlers, but reads all of them from
    /// one newly assigned FeatureInfoButton: availability, lock, selection and status.
    /// </summary>
    private static void OnCommandPropertyChanged(BindableObject bindable, FeatureInfoButton oldValue, FeatureInfoButton newValue)
    {
        FeatureHomeButton customView = (FeatureHomeButton)bindable;
        if (newValue == null)
        {
            return;
        }

        // When the feature is unavailable, the translucent box covers the whole grid.
        if (newValue.FeatureInfo.IsAvailable)
        {
            customView.DisabledBox.IsVisible = false;
        }
        else
        {
            
            customView.DisabledBox.IsVisible = true;
        }


        var lockImage = customView.LockIconBox;

        // Same mapping as the LockType handler, except that the lock comes from FeatureInfo.Lock.
        switch (newValue.FeatureInfo.Lock)
        {
            case ProtectionLock.None:
                lockImage.IsVisible = false;
                break;
            case ProtectionLock.Master:
                lockImage.Source = customView.FeatureData.LockMasterIconLink;
                lockImage.IsVisible = true;
                break;
            case ProtectionLock.Service:
                lockImage.Source = customView.FeatureData.LockServiceIconLink;
                lockImage.IsVisible = true;
                break;
        }

        if (newValue.IsSelected)
        {
            customView.SelectedBox.IsVisible = true;
        }
        else
        {
            customView.SelectedBox.IsVisible = false;
        }


        // FeatureData already returns newValue when this handler runs, so the status shown belongs
        // to the object that was just assigned.
        switch (customView.FeatureData.FeatureInfo.Status)
        {
            case Syrovio.TFTBackend.DataModel.Feature.Contracts.FeatureStatus.Error:
                customView.FeatureStatus.Source = ImageSource.FromFile(customView.FeatureData.ErrorIconLink);
                customView.FeatureStatus.IsVisible = true;
                break;
            case Syrovio.TFTBackend.DataModel.Feature.Contracts.FeatureStatus.None:
                customView.FeatureStatus.IsVisible = false;
                break;
            case Syrovio.TFTBackend.DataModel.Feature.Contracts.FeatureStatus.Warning:
                customView.FeatureStatus.Source = ImageSource.FromFile(customView.FeatureData.WarningIconLink);
                customView.FeatureStatus.IsVisible = true;
                break;
        }
    }


}
