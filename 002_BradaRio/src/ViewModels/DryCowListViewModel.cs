using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Views;
using ReactiveUI.Fody.Helpers;
using BradaRio.Data;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// Animal list for dry cows showing ear tag, breed and dry-period start, with no fourth column.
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

        public override AnimalListFieldType FirstField { get; protected set; } = AnimalListFieldType.EarTagNumber;

        public override AnimalListFieldType SecondField { get; protected set; } = AnimalListFieldType.Breed;

        public override AnimalListFieldType ThirdField { get; protected set; } = AnimalListFieldType.InDryPeriodSince;

        public override AnimalListFieldType FourthField { get; protected set; } = AnimalListFieldType.None;

        /// <summary>
        /// Alerts of every type are included.
        /// </summary>
        public override AlertType AlertType { get; protected set; } = AlertType.All;
    }
}
