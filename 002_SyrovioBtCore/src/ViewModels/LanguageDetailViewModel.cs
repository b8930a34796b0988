using System;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.ViewModels.Common;

namespace Syrovio.Bt.Core.ViewModels
{
	/// <summary>
	/// The detail page of one language.
	/// </summary>
	public class LanguageDetailViewModel : ListItemViewModel
	{
		/// <summary>
		/// Create a new instance of <see cref="T:Syrovio.Bt.Core.ViewModels.LanguageDetailViewModel" />.
		/// </summary>
		/// <param name="language">The language.</param>
		/// <param name="selectItemAction">Select item action.</param>
		public LanguageDetailViewModel(Language language, Action<ListItemViewModel> selectItemAction) : base(selectItemAction)
		{
			Language = language;
			Name = language.Name.ToUpper();
			var flagSuffix = Language.CultureInfo.Name.ToLower();

			if (Language.CultureInfo.Name.Contains("-"))
			{
				flagSuffix = flagSuffix.Substring(Language.CultureInfo.Name.IndexOf('-') + 1, 2);
			}

			ItemIconSource = "flag_" + flagSuffix + ".png";
		}

		/// <summary>
		/// Gets the language.
		/// </summary>
		/// <value>The language.</value>
		public Language Language { get; private set; }
	}
}
