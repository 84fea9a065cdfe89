/*
 * Builds a close-up cow list view model for a carousel parent through a static factory, which
 * reads a day threshold from the cow management settings and hands it to the constructor along
 * with the parent.
 */
using System.Reactive.Linq;
using BradaRio.Enums;
using BradaRio.Utilities;
using BradaRio.Views;
using ReactiveUI.Fody.Helpers;

namespace BradaRio.ViewModels
{
	public partial class CloseUpCowListViewModel : BaseAnimalListViewModel
	{
		#region Properties
		[Reactive]
		public override string Title { get; set; }

		[Reactive]
		public override string Icon { get; set; }

		public override AnimalListFieldType FirstField { get; protected set; }
		public override AnimalListFieldType SecondField { get; protected set; }
		public override AnimalListFieldType ThirdField { get; protected set; }
		public override AnimalListFieldType FourthField { get; protected set; }
		public override AlertType AlertType { get; protected set; }
		#endregion

		public static CloseUpCowListViewModel CreateInstance(ModuleCollectionCarouselViewModel parent)
		{
			// Passes 266d as the third argument, so the setting is read as a double.
			var closeUpDaysSinceLastBreeding = SettingsUtil.GetSetting(SettingsCategories.CowMgr, SettingsTypes.CloseUpKoeienMinDagenDrachtig, 266d);
			return new CloseUpCowListViewModel(parent, closeUpDaysSinceLastBreeding);
		}
	}
}
