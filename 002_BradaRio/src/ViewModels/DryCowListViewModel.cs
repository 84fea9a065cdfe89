/*
 * Animal list of dry cows: the base list model is given a filter that keeps only animals with
 * IsDry set. Of the four fields, only the third is shown, and it holds the days before calving.
 */
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Views;
using ReactiveUI.Fody.Helpers;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// Animal list for dry cows showing the days before calving.
    /// </summary>
    public class DryCowListViewModel : BaseAnimalListViewModel
    {
        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }

        public DryCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, model => model.IsDry)
        {
            Title = Translations.Translations.DryCows;
            Icon = "List.png";
        }

        public override AnimalListFieldType FirstField { get; protected set; } = AnimalListFieldType.None;

        public override AnimalListFieldType SecondField { get; protected set; } = AnimalListFieldType.None;

        public override AnimalListFieldType ThirdField { get; protected set; } = AnimalListFieldType.DaysBeforeCalving;

        public override AnimalListFieldType FourthField { get; protected set; } = AnimalListFieldType.None;

        /// <summary>
        /// Alerts of any type are included.
        /// </summary>
        public override AlertType AlertType { get; protected set; } = AlertType.Any;
    }
}
