/*
 * Lists every supported language as a selectable item and marks the current one. The first tap on
 * an item only marks it. A second tap on an item that is already marked saves that language and
 * navigates to MasterDetailViewModel.
 */
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Models;
using Syrovio.Xamarin.Core.Consts;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrovio.Xamarin.Core.ViewModels
{
	[Permission(AppType.Control)]
	public class LanguageViewModel : ConnectionBaseViewModel
	{
		public LanguageViewModel()
		{
			Title = AppResources.Language;
		}
		public List<LanguageDetailViewModel> Languages { get; private set; }

		public override void Start()
		{
			base.Start();

			Languages = LocalizationService.SupportedLanguages.Select(l => new LanguageDetailViewModel(l, SelectLanguage)).ToList();
			var currentLanguage = LocalizationService.CurrentLanguage;
			// Single throws if the current language is missing from SupportedLanguages or appears
			// more than once, so the two must agree.
			var currentLanguageViewModel = Languages.Single(l => l.Language == currentLanguage);
			currentLanguageViewModel.SetSelected(true);
		}


		private void SelectLanguage(ListItemViewModel listItemViewModel)
		{
			var selectedLanuage = (LanguageDetailViewModel)listItemViewModel;
			// A null item is ignored; an item of another type makes the cast throw first.
			if (selectedLanuage == null) { return; }

			if (!selectedLanuage.IsSelected)
			{
				selectedLanuage.SetSelected(true);
			}
			else
			{
				LocalizationService.CurrentLanguage = selectedLanuage.Language;
				ShowViewModel<MasterDetailViewModel>();
			}
		}
	}
}
