namespace BradaRio.ViewModels
{
    public partial class BaseChartWithGroupEventsViewModel<TChartModel>
    {
        /// <summary>
        /// Per group and history length, so charts reaching back further never read a shorter
        /// cached window.
        /// </summary>
        private string GroupEventsCacheKey => Group == null ? null : $"GroupEvents_{Group.Id}_{_daysHistory.TotalDays}";
    }
}
