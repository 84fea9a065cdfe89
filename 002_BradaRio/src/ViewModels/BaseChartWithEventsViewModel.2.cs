namespace BradaRio.ViewModels
{
    public partial class BaseChartWithEventsViewModel<TChartModel>
    {
        /// <summary>
        /// Per animal and history length, so charts reaching back further never read a shorter
        /// cached window.
        /// </summary>
        private string CowEventsCacheKey => Animal == null ? null : $"CowEvents_{Animal.Id}_{_daysHistory.TotalDays}";

        private string GroupEventsCacheKey => Animal == null ? null : $"AnimalGroupEvents_{Animal.Id}_{_daysHistory.TotalDays}";
    }
}
