/*
 * Configures the animal list for young stock. The base list gets a filter that keeps only models
 * whose IsYoung is true. This class sets the title, the icon, the field shown in each of the first
 * three columns, and the alert type Any.
 */
using System.Reactive.Subjects;
using BradaRio.Models;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace BradaRio.ViewModels
{
    public class YoungCowListViewModel :
        BaseAnimalListViewModel
    {
        public YoungCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, model => model.IsYoung)
        {
            Title = Translations.Translations.YoungStock;
            Icon = "List.png";
        }

        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }
        public override AnimalListFieldType FirstField { get; protected set; } = AnimalListFieldType.FertilityState;
        public override AnimalListFieldType SecondField { get; protected set; } = AnimalListFieldType.Age;
        public override AnimalListFieldType ThirdField { get; protected set; } = AnimalListFieldType.NumberOfInseminations;
        /// <summary>
        /// It has no initializer, so it keeps the enum's default value.
        /// </summary>
        public override AnimalListFieldType FourthField { get; protected set; }
        public override AlertType AlertType { get; protected set; } = AlertType.Any;
    }
}
