/*
 * Lists all animals: the constructor hands the base class a filter that accepts every model, then
 * sets a translated title and a list icon.
 */
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
	public class AnimalListViewModel : BaseGenericAnimalListViewModel
	{
		#region Setup

		/// <summary>
		/// The lambda returns true for every model, so no animal is filtered out.
		/// </summary>
		public AnimalListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
			: base(parentViewModel, (model) => true)
		{
			Title = Translations.Translations.AllCows;
			Icon = "List.png";
		}

		#endregion

		#region Properties

		/// <summary>
		/// Title and Icon override base members and are marked Reactive so their changes reach
		/// bindings.
		/// </summary>
		[Reactive]
		public override string Title { get; set; }

		[Reactive]
		public override string Icon { get; set; }

		#endregion
	}
}
