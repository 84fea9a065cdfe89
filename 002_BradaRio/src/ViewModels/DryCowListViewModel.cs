using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Views;
using ReactiveUI.Fody.Helpers;
using BradaRio.Data;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// Animal list for dry cows showing fertility state, days before calving and lactation, with
    /// no fourth column.
    /// </summary>
    public class DryCowListViewModel : BaseAnimalListViewModel
    {
        public DryCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, model => model.IsDry)
        {
            Title = Translations.Translations.DryCows;
            Icon = "List.png";
        }

        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }


        public override AnimalListFieldType FirstField { get; protected set; } = AnimalListFieldType.FertilityState;

        public override AnimalListFieldType SecondField { get; protected set; } = AnimalListFieldType.DaysBeforeCalving;

        public override AnimalListFieldType ThirdField { get; protected set; } = AnimalListFieldType.LactationNumber;

        public override AnimalListFieldType FourthField { get; protected set; } = AnimalListFieldType.None;

        /// <summary>
        /// Alerts of every type are included.
        /// </summary>
        public override AlertType AlertType { get; protected set; } = AlertType.Any;
    }
}
