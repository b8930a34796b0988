/*
 * Edits the stored user's name and company with data-annotation validation. Start loads the saved
 * user into baseline values and into the editable fields. Every field set revalidates that field
 * and refreshes its validity flag, the save-button visibility and the save command. Saving stores
 * the user, marks the user as registered in settings, publishes a profile-changed event and leaves
 * the screen. Cleanup empties the fields and errors so the next Start reloads them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Models.App;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Prism.Events;

namespace Syrovio.Xamarin.Core.ViewModels
{
  [Permission(AppType.Control)]
  public class UserDetailsViewModel : BaseViewModel
  {
    /// <summary>
    /// Upper length limit used by both StringLength attributes, so a 17-character name fails
    /// validation.
    /// </summary>
    private const int MaxAcceptableLength = 16;

    private readonly Command _saveCommand;
    private readonly ISettings _settings;
    private readonly IUserDialogs _userDialogs;
    private readonly IUserService _userService;
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// Shared by both fields. Entries for each field are told apart by their first member name.
    /// </summary>
    public ICollection<ValidationResult> ValidationResults { get; } = new ObservableCollection<ValidationResult>();

    public UserDetailsViewModel(ISettings settings,
			IUserDialogs userDialogs,
			IUserService userService,
      IEventAggregator eventAggregator)
    {
      _eventAggregator = eventAggregator;
      _saveCommand = new Command(Save, CanSave);
      _userService = userService;
      _userDialogs = userDialogs;
      _settings = settings;
      this.Title = AppResources.User;
    }

    private string _name;

    [StringLength(MaxAcceptableLength, ErrorMessageResourceType=typeof(AppResources), ErrorMessageResourceName="StringLengthAttribute_ValidationError")]
    [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName="RequiredAttribute_ValidationError")]
    public string Name
    {
      get { return _name; }
      set
      {
        _name = value;
        // Validation runs before the notifications, so IsNameValid and IsSaveButtonVisible read
        // the updated results.
        this.TryValidateProperty(nameof(Name), Name);
        // ReSharper disable once ExplicitCallerInfoArgument
        RaisePropertyChanged(nameof(Name));
        // ReSharper disable once CSharpWarnings::CS0618
        RaisePropertyChanged(nameof(IsNameValid));
        // ReSharper disable once ExplicitCallerInfoArgument
        RaisePropertyChanged(nameof(IsSaveButtonVisible));
        _saveCommand.ChangeCanExecute();
      }
    }

    public bool IsNameValid
    {
      get { return IsPropertyValid(nameof(Name)); }
    }

    public bool IsCompanyValid
    {
      get { return IsPropertyValid(nameof(Company)); }
    }

    public string NameDescription
    {
      get
      {
        return string.Format(AppResources.RequiredAttribute_ValidationError, AppResources.Name);
      }
    }

    public string CompanyDescription
    {
      get
      {
        return string.Format(AppResources.RequiredAttribute_ValidationError, AppResources.Company);
      }
    }

    private string _company;

    [StringLength(MaxAcceptableLength, ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName="StringLengthAttribute_ValidationError")]
    [Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName="RequiredAttribute_ValidationError")]
    public string Company
    {
      get { return _company; }
      set
      {
        _company = value;
        this.TryValidateProperty(nameof(Company), Company);
        // ReSharper disable once ExplicitCallerInfoArgument
        RaisePropertyChanged(nameof(Company));
        // ReSharper disable once CSharpWarnings::CS0618
        RaisePropertyChanged(nameof(IsCompanyValid));
        // ReSharper disable once ExplicitCallerInfoArgument
        RaisePropertyChanged(nameof(IsSaveButtonVisible));
        _saveCommand.ChangeCanExecute();
      }
    }

    /// <summary>
    /// First removes this property's earlier results so only the latest outcome remains, then lets
    /// Validator append any new failures to the shared collection. For example, an empty Name fails
    /// Required and adds one entry. IsNameValid then stays false until a valid value replaces it.
    /// </summary>
    private bool TryValidateProperty<T>(string propertyName, T propertyValue)
    {
      foreach (var validationResult in ValidationResults.Where(vr => vr.MemberNames.First().Equals(propertyName)).ToList()) {
        ValidationResults.Remove(validationResult);
      }

      var context = new ValidationContext(this) { MemberName = propertyName };
      var success = Validator.TryValidateProperty(propertyValue, context, ValidationResults);
      // ReSharper disable once ExplicitCallerInfoArgument
      RaisePropertyChanged(nameof(HasValidationErrors));
      return success;
    }

    private bool IsPropertyValid(string propertyName)
    {
      return !ValidationResults.Any(vr => vr.MemberNames.First().Equals(propertyName));
    }

    public bool HasValidationErrors
    {
      get { return ValidationResults.Any(); }
    }

    public bool HasChanges
    {
      // Compares the current values by string value with the ones loaded in Start or last
      // confirmed after a save.
      get { return this.InitCompany != this.Company || this.InitName != this.Name; }
    }

    public string InitName { get; private set; }

    public string InitCompany { get; private set; }

    /// <summary>
    /// True only when something has changed and both fields are valid.
    /// </summary>
    public bool IsSaveButtonVisible => this.HasChanges && this.CanSave();
		
		public ICommand SaveCommand => _saveCommand;

    /// <summary>
    /// Returns early unless both fields are valid. After saving, a modal screen is dismissed with
    /// Cancel and any other screen with Close.
    /// </summary>
    private async void Save()
    {
      if (!this.CanSave()) {
        return;
      }

      if (this.IsNameValid && this.IsCompanyValid)
      {
        SaveUserDetails();

        this._settings.AddOrUpdateValue("IsUserRegistered", true);

        if (IsModal)
          Cancel();
        else
          Close();
      }
      else
      {
        await _userDialogs.ShowErrorDialogAsync(AppResources.MandatoryFieldsError,3000);
      }
    }

    private bool CanSave()
    {
      return this.IsNameValid && this.IsCompanyValid;
    }

    public bool IsModal
    {
      get { return ClassParameter != null && ClassParameter.IsModal; }
    }

    private void SaveUserDetails()
    {
      var user = new User
      {
        Name = this.Name,
        Company = this.Company
      };

      this._userService.SaveUser(user);

      // The baselines, and with them HasChanges and the save button, are refreshed only when
      // Track.TryToIdentify returns true. The profile event is published either way.
      if (Track.TryToIdentify())
      {
        InitName = Name;
        InitCompany = Company;
        RaiseAllPropertiesChanged();
      }

      _eventAggregator.GetEvent<UserProfileChangedEvent>().Publish();
    }

    public override void Start()
    {
      base.Start();

      var user = this._userService.GetUser();
      this.InitCompany = user.Company;
      this.InitName = user.Name;

      // The ?? keeps values the user has already typed and fills only fields left null by
      // construction or Cleanup. Going through the setters also runs validation.
      this.Company = this.Company ?? this.InitCompany;
      this.Name = this.Name ?? this.InitName;
    }

    public override Task Cleanup()
    {
      // The backing fields are cleared directly to skip validation. RaiseAllPropertiesChanged then
      // refreshes every binding.
      _name = null;
      _company = null;
      ValidationResults.Clear();
      RaiseAllPropertiesChanged();
      return base.Cleanup();
    }

    /// <summary>
    /// Carries only the modal flag that IsModal reads.
    /// </summary>
    public class Parameter : BaseViewModelParameter
    {
      public Parameter(bool isModal)
        : base(isModal)
      {
      }
    }
  }
}
