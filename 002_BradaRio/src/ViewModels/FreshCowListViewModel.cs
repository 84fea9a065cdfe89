/*
 * Builds a fresh-cow list view model, passing the VerseKoeienMaxDil setting from the CowMgr
 * category, with 21 as the default given to the settings lookup, to the base constructor.
 */
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Utilities;

using ReactiveUI.Fody.Helpers;

namespace BradaRio.ViewModels
{
	public partial class FreshCowListViewModel : BaseGenericAnimalListViewModel
	{
		[Reactive]
		public override string Title { get; set; }

		[Reactive]
		public override string Icon { get; set; }

		public static FreshCowListViewModel CreateInstance(ModuleCollectionCarouselViewModel parent)
		{
			var freshCowsMaxDil = SettingsUtil.GetSetting(SettingsCategories.CowMgr, SettingsTypes.VerseKoeienMaxDil, 21d);

			return new FreshCowListViewModel(parent, freshCowsMaxDil);
		}
	}
}
