/*
 * Keeps the list of stored configurations in step with persistence and handles taps and deletions
 * on its items. UpdateOsrtupConfigurationList reads the available configurations and wraps each
 * one in an EcgDeviceViewModel wired to the tap and delete handlers. It then swaps in a whole new
 * collection. The list is reloaded when the page resumes, when an OsrtupImportFinished message
 * arrives, and after a confirmed delete. A tap navigates to the programming page and passes the
 * tapped item's device info.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.Messaging;
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Pages.OsrtupProgramming;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.TFTBackend;
using Syrovio.TFTBackend.Messaging.Events;
using Syrovio.TFTBackend.PersistenceService;
using Syrovio.TFTBackend.PersistenceService.Contracts;
using Microsoft.Maui.Storage;


namespace Syrovio.T4TField.Maui.Pages;

public class SelectOstrupViewModel : ConnectionBaseViewModel
{
    private IPersistenceService _persistenceService;
    private INavigationService _navigationService;
    private ObservableCollection<EcgDeviceViewModel> _ostrupConfigurations;
    private IUserDialogs _userDialogs;

    public SelectOstrupViewModel(ILocalizationResourceManager resourceManager, INavigationService navigationService, IPreferences settings,
        IInfoUtils infoUtils, IPersistenceService persistenceService, IUserDialogs userDialogs) : base(settings, infoUtils, resourceManager)
    {
        _persistenceService = persistenceService;
        _userDialogs = userDialogs;
        _navigationService = navigationService;
        Title = new LocalizedString(() => AppResources.SelectOstrupConfiguration ?? "");
        // The weak messenger does not keep this instance alive through the registration alone.
        // Each finished import triggers a reload of the list.
        WeakReferenceMessenger.Default.Register<OsrtupImportFinished>(this, (r, m) =>
        {
            OnImportFinished(m);
        });
        // Starts empty so bindings have a collection before the first load runs on Resumed.
        OstrupConfigurations = new ObservableCollection<EcgDeviceViewModel>();
    }

    async void OnImportFinished(OsrtupImportFinished obj)
    {
        await UpdateOsrtupConfigurationList();
    }

    public override async void Resumed()
    {
        Logger.Trace("SelectOstrupViewModel Resumed");
        // The base resume logic runs before the list is reloaded.
        base.Resumed();
        await UpdateOsrtupConfigurationList();
    }

    public ObservableCollection<EcgDeviceViewModel> OstrupConfigurations
    {
        get => _ostrupConfigurations;
        set
        {
            _ostrupConfigurations = value;
            // The string must match the property name used by the bindings, or the view will not
            // refresh.
            OnPropertyChanged("OstrupConfigurations");
        }
    }

    public ICommand ItemClickCommand { get; set; }

    public async void OnItemClickCommand(ListItemViewModel listItemViewModel)
    {
        // Only EcgDeviceViewModel items carry device info, so any other list item is ignored.
        if (listItemViewModel is not EcgDeviceViewModel ecgDevice)
        {
            return;
        }
        Logger.Trace( "SelectOstrupViewModel.OnItemClickCommand(): tapped on key " + ecgDevice.Name);
        var parameter = new OsrtupProgrammingViewModel.OsrtupProgrammingParameter(true, ecgDevice.ecgDeviceInfo);
        await _navigationService.NavigateToPageAsync(typeof(OsrtupProgrammingView), parameter, true);
    }
    public async Task UpdateOsrtupConfigurationList()
    {
        Logger.Trace("SelectOstrupViewModel UpdateOsrtupConfigurationList");
        var vc = new ObservableCollection<EcgDeviceInfo>(await _persistenceService.SelectGetAvailableOstrupConfigurations());
        var vmLc = new ObservableCollection<EcgDeviceViewModel>();
        foreach (var ecgDeviceInfo in vc)
        {
            var itemViewModel = new EcgDeviceViewModel(ecgDeviceInfo,null, OnItemClickCommand, OnDeleteOstrupFile);
            vmLc.Add(itemViewModel);
        }

        // Replacing the whole collection raises one property change, rather than one notification
        // per added item.
        OstrupConfigurations = vmLc;
    }

    private async void OnDeleteOstrupFile(EcgDeviceInfo ecgDeviceInfo)
    {
        // Nothing is deleted unless the user confirms. The prompt is the localized message
        // followed by the file name and a question mark.
        if(await _userDialogs.ConfirmAsync(AppResources.F_DeletePasswordConfirmationMessage + ": "+ ecgDeviceInfo.FileName + "?"))
        {
            // Deletes by Id, then reloads so that the removed entry disappears from the list.
            await _persistenceService.DeleteConfiguration(ecgDeviceInfo.Id);
            await UpdateOsrtupConfigurationList();
        }
        
    }
}
