/*
 * Lists only the milking animals, because the base class is given a predicate that keeps models
 * whose IsMilking is true.
 */
using System.Reactive.Linq;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace BradaRio.ViewModels
{
	public class MilkingCowListViewModel : BaseAnimalListViewModel
	{
		public MilkingCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
			: base(parentViewModel, model => model.IsMilking)
		{
			Title = Translations.Translations.MilkingCows;
			Icon = "List.png";
		}

		[Reactive]
		public override string Title { get; set; }
		
		[Reactive]
		public override string Icon { get; set; }
		
		/// <summary>
		/// These four values pick which animal data fill the list's first through fourth columns:
		/// fertility state, days in milk, lactation number and days since the last insemination.
		/// </summary>
		public override AnimalListFieldType FirstField { get; protected set; } = AnimalListFieldType.FertilityState;
		public override AnimalListFieldType SecondField { get; protected set; } = AnimalListFieldType.DaysInMilking;
		public override AnimalListFieldType ThirdField { get; protected set; } = AnimalListFieldType.LactationNumber;
		public override AnimalListFieldType FourthField { get; protected set; } = AnimalListFieldType.DaysSinceLastInseminationDate;
		/// <summary>
		/// AlertType.Any is passed as the alert setting for this list.
		/// </summary>
		public override AlertType AlertType { get; protected set; } = AlertType.Any;
	}
}
