/*
 * Lists animals whose DeviceId is null, empty or whitespace, meaning no sensor is linked. It shows
 * fertility state, days in milking and lactation number, and matches any alert type.
 */
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.Views;
using ReactiveUI.Fody.Helpers;

namespace BradaRio.ViewModels
{
    public class NotLinkedCowListViewModel : BaseAnimalListViewModel
    {
        public NotLinkedCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, model => string.IsNullOrWhiteSpace(model.DeviceId))
        {
            Title = Translations.Translations.NotLinked;
            Icon = "List.png";
        }

        [Reactive] public override string Title { get; set; }
        [Reactive] public override string Icon { get; set; }
        
        public override AnimalListFieldType FirstField { get; protected set; } = AnimalListFieldType.FertilityState;
        public override AnimalListFieldType SecondField { get; protected set; } = AnimalListFieldType.DaysInMilking;
        public override AnimalListFieldType ThirdField { get; protected set; } = AnimalListFieldType.LactationNumber;

        /// <summary>
        /// With no initializer, FourthField keeps the default value of AnimalListFieldType.
        /// </summary>
        public override AnimalListFieldType FourthField { get; protected set; }
        public override AlertType AlertType { get; protected set; } = AlertType.Any;
    }
}
