namespace BradaRio.ViewModels
{
	public partial class FreshCowListViewModel
	{
		/// <summary>
		/// Animals in milk for at most the given number of days; dry animals and animals that
		/// never calved have no days in milk and are left out.
		/// </summary>
		public FreshCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel, double freshCowsMaxDil)
			: base(parentViewModel, model => model.DaysInMilkClientCalc <= freshCowsMaxDil)
		{
			Title = Translations.Translations.FreshCows;
			Icon = "List.png";
		}
	}
}
