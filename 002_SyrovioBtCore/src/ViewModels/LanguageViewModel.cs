/*
 * Lists the supported languages and switches the app language. Start builds one
 * LanguageDetailViewModel per supported language and marks the current one selected. A tap on an
 * unselected row only selects it; a tap on the already selected row applies that language.
 */
namespace Syrovio.Bt.Core.ViewModels
{
	using System.Collections.Generic;
	using System.Linq;
	using Prism.Commands;
	using Common;
	using global::Syrovio.Bt.Core.Utils;

	[Permission(Contracts.AppType.Control)]
	public class LanguageViewModel : ConnectionBaseViewModel
	{
		public LanguageViewModel()
		{
			Title = Resources.AppResources.Language;
		}

		private void SelectLanguage(ListItemViewModel listItemViewModel)
		{
			// This is a direct cast, so a row of another type throws rather than reaching the null
			// check.
			var languageDetailViewModel = (LanguageDetailViewModel)listItemViewModel;
			if (languageDetailViewModel == null)
				return;
			if (!languageDetailViewModel.IsSelected)
			{
				languageDetailViewModel.SetSelected(true);
				return;
			}
			LocalizationService.CurrentLanguage = languageDetailViewModel.Language;
			// call this command to tell all pages to update, because of a new language
			ShowAsCleanViewModel<MasterDetailViewModel>();
		}

		public List<LanguageDetailViewModel> Languages { get; private set; }

		/// <summary>
		/// Start this instance.
		/// </summary>
		public override void Start()
		{
			base.Start();

			Languages = LocalizationService.SupportedLanguages.Select(l => new LanguageDetailViewModel(l, SelectLanguage)).ToList();

			var currentLanguage = LocalizationService.CurrentLanguage;
			// Single throws unless exactly one supported language equals the current language.
			Languages.Single(l => l.Language == currentLanguage).SetSelected(true);
		}
	}
}
