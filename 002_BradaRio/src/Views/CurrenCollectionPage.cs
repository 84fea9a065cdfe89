/*
 * Identifies which of seven cow detail and chart pages is current.
 */
namespace BradaRio.Views;

public enum CurrenCollectionPage {
    CowDetails,
    CowEvents,
    ActivityChart,
    BehaviourChart,
    BehaviourByHourChart,
    TemperatureChart,
    CowTransitionPeriodChartPage
}
