using BradaRio.Utilities;
using BradaRio.Views;

namespace BradaRio.ViewModels
{
	public partial class CloseUpCowListViewModel
	{
		/// <summary>
		/// Animals pregnant for at least the given number of days, counted from the pregnancy
		/// date as IsCloseUp counts them.
		/// </summary>
		public CloseUpCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel, double closeUpDaysSinceLastBreeding)
			: base(parentViewModel, model => model.DaysSinceLastPregnancy() >= closeUpDaysSinceLastBreeding)
		{
			Title = Translations.Translations.CloseUp;
			Icon = "List.png";
			FirstField = AnimalListFieldType.FertilityState;
			SecondField = AnimalListFieldType.DaysSinceLastPregnancy;
			ThirdField = AnimalListFieldType.DaysBeforeCalving;
			FourthField = AnimalListFieldType.LactationNumber;
			AlertType = AlertType.Any;
		}
	}
}
