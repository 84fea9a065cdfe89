using ReactiveUI.Fody.Helpers;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// List of cows whose sensor has not synced for a day; only Title and Icon are made reactive
    /// here.
    /// </summary>
    public class NonSyncCowListViewModel : BaseGenericAnimalListViewModel
    {
        [Reactive] public override string Title { get; set; }
        [Reactive] public override string Icon { get; set; }
    }
}
