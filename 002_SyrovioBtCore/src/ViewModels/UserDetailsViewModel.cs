/*
 * Edits the stored user's name and company with DataAnnotations validation. Each setter
 * revalidates its own property and refreshes the flags that depend on it. It also re-evaluates the
 * save command, so the command is enabled only while both fields pass the Required rule and the
 * 16-character limit. Start loads the stored user as the baseline for HasChanges. Save stores the
 * user, marks the user as registered, publishes a profile-change event and closes the screen.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
	[Permission(AppType.Control)]
	public class UserDetailsViewModel : BaseViewModel
	{
		private const int MaxAcceptableLength = 16;

		private readonly Command _saveCommand;
		private readonly ISettings _settings;
		private readonly IEventAggregator _eventAggregator;
		private string _company;
		private string _name;

		/// <summary>
		/// Holds the current errors for both fields; its entries are matched to a field by their
		/// first member name.
		/// </summary>
		public ICollection<ValidationResult> ValidationResults { get; } = new ObservableCollection<ValidationResult>();

		public UserDetailsViewModel(ISettings settings,
			IEventAggregator eventAggregator)
		{
			_eventAggregator = eventAggregator;
			_saveCommand = new Command(Save, CanSave);
			_settings = settings;

			Title = AppResources.User;
		}

		[Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.RequiredAttribute_ValidationError))]
		[StringLength(MaxAcceptableLength, ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.StringLengthAttribute_ValidationError))]
		public string Name
		{
			get => _name;
			set
			{
				// Validation runs before the change notifications, so bindings read the updated
				// validity; for example, a 17-character name fails the length rule.
				_name = value;
				TryValidateProperty(nameof(Name), Name);
				RaisePropertyChanged(nameof(Name));
				RaisePropertyChanged(nameof(IsNameValid));
				RaisePropertyChanged(nameof(IsSaveButtonVisible));
				_saveCommand.ChangeCanExecute();
			}
		}

		public bool IsNameValid => IsPropertyValid("Name");

		public bool IsCompanyValid => IsPropertyValid("Company");

		public string NameDescription => "";
		public string CompanyDescription => "";

		[Required(ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.RequiredAttribute_ValidationError))]
		[StringLength(MaxAcceptableLength, ErrorMessageResourceType = typeof(AppResources), ErrorMessageResourceName = nameof(AppResources.StringLengthAttribute_ValidationError))]
		public string Company
		{
			get => _company;
			set
			{
				_company = value;
				TryValidateProperty(nameof(Company), Company);
				RaisePropertyChanged(nameof(Company));
				RaisePropertyChanged(nameof(IsCompanyValid));
				RaisePropertyChanged(nameof(IsSaveButtonVisible));
				_saveCommand.ChangeCanExecute();
			}
		}

		private bool TryValidateProperty<T>(string propertyName, T propertyValue)
		{
			// Old results for this property are removed first, because the validator appends new
			// results to the same collection.
			foreach (var result in ValidationResults.Where(vr => vr.MemberNames.First().Equals(propertyName)).ToList())
				ValidationResults.Remove(result);

			ValidationContext context = new ValidationContext(this)
			{
				MemberName = propertyName
			};

			bool validationSucceeded = Validator.TryValidateProperty(
				propertyValue,
				context,
				ValidationResults);

			RaisePropertyChanged(nameof(HasValidationErrors));

			return validationSucceeded;
		}

		private bool IsPropertyValid(string propertyName) => !ValidationResults.Any(vr => vr.MemberNames.First().Equals(propertyName));

		public bool HasValidationErrors => ValidationResults.Any();

		/// <summary>
		/// True once either field differs from the values loaded in Start or last saved.
		/// </summary>
		public bool HasChanges => InitCompany != Company || InitName != Name;
		public string InitName { get; private set; }
		public string InitCompany { get; private set; }

		public bool IsSaveButtonVisible => HasChanges && CanSave();

		public ICommand SaveCommand => _saveCommand;

		private async void Save()
		{
			if (!CanSave())
				return;

			if (IsNameValid && IsCompanyValid)
			{
				SaveUserDetails();
				// The registration flag is written only after both fields validate and the user is
				// saved.
				_settings.AddOrUpdateValue("IsUserRegistered", true);

				// Modal screens are dismissed with Cancel and others with Close.
				if (IsModal)
				{
					Cancel();
				}
				else
				{
					Close();
				}
			}
			else
			{
				await UserDialogs.ShowErrorDialogAsync(AppResources.MandatoryFieldsError);
			}
		}

		private bool CanSave()
		{
			return IsNameValid && IsCompanyValid;
		}

		public bool IsModal => ClassParameter != null && ClassParameter.IsModal;

		private void SaveUserDetails()
		{
			var user = new User { Name = Name, Company = Company };
			UserService.SaveUser(user);

			// The baseline is reset only when identification succeeds; otherwise HasChanges stays
			// true and the save button remains visible.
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

			var user = UserService.GetUser();
			InitCompany = user.Company;
			InitName = user.Name;

			// Values already entered are kept; only null fields are filled from the stored user,
			// and the assignment goes through the setters so they are validated.
			Company = Company ?? InitCompany;
			Name = Name ?? InitName;
		}

		public override Task Cleanup()
		{
			// The backing fields are cleared directly, skipping validation, so the next Start
			// refills both fields from the stored user.
			_name = null;
			_company = null;
			ValidationResults.Clear();
			RaiseAllPropertiesChanged();
			return base.Cleanup();
		}

		public new class Parameter : BaseViewModelParameter
		{
			public Parameter(bool isModal) : base(isModal)
			{
			}
		}
	}
}
