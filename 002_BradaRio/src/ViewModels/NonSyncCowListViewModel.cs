using System;
using ReactiveUI.Fody.Helpers;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// List of cows whose sensor has not synced for a day; only Title and Icon are made reactive
    /// here.
    /// </summary>
    public class NonSyncCowListViewModel : BaseGenericAnimalListViewModel
    {
        /// <summary>
        /// A sensor that never synced counts as not synced, as in the system status list.
        /// </summary>
        public NonSyncCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, model => model.Device != null
                                             && (model.Device.LastSynchonisation == null
                                                 || DateTime.UtcNow - model.Device.LastSynchonisation > TimeSpan.FromHours(24)))
        {
            Title = Translations.Translations.NonSyncedCows;
            Icon = "List.png";
        }

        [Reactive] public override string Title { get; set; }
        [Reactive] public override string Icon { get; set; }
    }
}
