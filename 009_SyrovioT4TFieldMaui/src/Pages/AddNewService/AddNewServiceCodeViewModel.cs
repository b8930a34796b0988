using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.TFTBackend.PasswordService.Contracts;

namespace Syrovio.T4TField.Maui.Pages.AddNewService;

/// <summary>
/// Enters a new service code (label and four bytes) or edits the selected one. Saving builds the
/// entry from the popup's fields and hands it to ProgrammingAction, which stores it.
/// </summary>
public partial class AddNewServiceCodeViewModel : BaseViewModel
{
    [ObservableProperty]
    private string codeLabel;

    [ObservableProperty]
    private string passwordByte1;

    [ObservableProperty]
    private string passwordByte2;

    [ObservableProperty]
    private string passwordByte3;

    [ObservableProperty]
    private string passwordByte4;

    [ObservableProperty]
    private bool isSaveButtonEnable;

    public LocalizedString CodeDescriptionPlaceHolder { get; } = new LocalizedString(() => AppResources.F_Description);

    public LocalizedString ServiceCodePasswordPlaceHolder { get; } = new LocalizedString(() => AppResources.F_Code);

    public LocalizedString CloseBtnLabel { get; } = new LocalizedString(() => AppResources.Cancel);

    public LocalizedString SaveBtnLabel { get; } = new LocalizedString(() => AppResources.Save);

    /// <summary>
    /// Gets or sets the entry to edit; null for a new one.
    /// </summary>
    public PasswordEntry SelectedItem { get; set; }

    /// <summary>
    /// Gets or sets what is done with the saved entry.
    /// </summary>
    public Action<PasswordEntry> ProgrammingAction { get; set; }

    /// <summary>
    /// Fills the fields from the entry to edit, or empties them for a new one.
    /// </summary>
    public override void Start()
    {
        base.Start();
        CodeLabel = SelectedItem?.Label;
        PasswordByte1 = SelectedItem?.PasswordByte1.ToString();
        PasswordByte2 = SelectedItem?.PasswordByte2.ToString();
        PasswordByte3 = SelectedItem?.PasswordByte3.ToString();
        PasswordByte4 = SelectedItem?.PasswordByte4.ToString();
    }

    [RelayCommand]
    private void AddNewService(Popup popup)
    {
        var entry = SelectedItem ?? new PasswordEntry();
        entry.Label = popup.FindByName<Entry>("ServiceCodeDescription")?.Text ?? CodeLabel;
        entry.PasswordByte1 = ReadByte(popup, "ServiceCodePassword1", PasswordByte1);
        entry.PasswordByte2 = ReadByte(popup, "ServiceCodePassword2", PasswordByte2);
        entry.PasswordByte3 = ReadByte(popup, "ServiceCodePassword3", PasswordByte3);
        entry.PasswordByte4 = ReadByte(popup, "ServiceCodePassword4", PasswordByte4);
        popup.Close();
        ProgrammingAction?.Invoke(entry);
    }

    [RelayCommand]
    private void Close(Popup popup)
    {
        popup.Close();
    }

    private static byte ReadByte(Popup popup, string entryName, string fallback)
    {
        var text = popup.FindByName<Entry>(entryName)?.Text ?? fallback;
        return byte.TryParse(text, out var value) ? value : (byte)0;
    }
}
