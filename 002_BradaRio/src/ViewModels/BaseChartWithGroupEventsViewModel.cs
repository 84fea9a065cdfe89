/*
 * Loads a chosen group's events over a fixed trailing time window and feeds them into a chart
 * model. FetchGroupEvents always calls the API and caches the response for 15 minutes.
 * LoadGroupEvents reads that cache and falls back to the same fetch on a miss. Results from both
 * commands are merged, moved to the main thread and stored in GroupEvents, and each change of
 * GroupEvents is pushed into ChartModel on the UI thread. Group must be set before either command
 * runs, or both yield null.
 */
namespace BradaRio.ViewModels
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Threading.Tasks;
    using System.Threading.Tasks;
    using Akavache;
    using BradaRio.ChartModels;
    using BradaRio.Helpers;
    using BradaRio.Models;
    using BradaRio.Services;
    using BradaRio.Translations;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using Splat;
    using Xamarin.Forms;

    public partial class BaseChartWithGroupEventsViewModel<TChartModel> : ReactiveObject
        where TChartModel : BaseChartModelWithGroupEvents, new()
    {
        private readonly IBradaRioApiServiceFactory _service = Locator.Current.GetService<IBradaRioApiServiceFactory>();

        private readonly TimeSpan _daysHistory;

        /// <summary>
        /// Keys the cache per group and window length, so one window never reuses another window's
        /// data; a group with Id 7 and a 30-day window gives "GroupEvents_7_30".
        /// </summary>
        private string GroupEventsCacheKey => $"GroupEvents_{Group.Id}_{_daysHistory.TotalDays}";

        [Reactive]
        public GroupModel Group { get; set; }

        [Reactive]
        public GroupEventsPageModel GroupEvents { get; private set; }

        public TChartModel ChartModel { get; }

        public ReactiveCommand<Unit, GroupEventsPageModel> FetchGroupEvents { get; }

        public ReactiveCommand<Unit, GroupEventsPageModel> LoadGroupEvents { get; }

        protected BaseChartWithGroupEventsViewModel(TimeSpan daysHistory)
        {
            this._daysHistory = daysHistory;

            // The new() constraint lets the base build the chart itself from just the window
            // length passed by a derived class.
            this.ChartModel = new TChartModel();

            this.FetchGroupEvents = ReactiveCommand.CreateFromTask(_ => this.DoFetchAndCacheGroupEventsAsync());
            this.FetchGroupEvents.ThrownExceptions.Subscribe(exception =>
                {
                    this.Log().Warn("Could not fetch group events");
                    ApiExceptionHandler.HandleException(exception);
                });

            this.LoadGroupEvents = ReactiveCommand.CreateFromTask(_ => this.DoLoadGroupEventsAsync());
            this.LoadGroupEvents.ThrownExceptions.Subscribe(exception =>
                {
                    this.Log().Warn("Could not load group events");
                    ApiExceptionHandler.HandleException(exception);
                });

            // Results from either command arrive here. ConfigureAwait(false) in the fetch means
            // they can arrive off the UI thread, hence ObserveOn. A result that is the same
            // instance as the current one is dropped, so it raises no change.
            this.FetchGroupEvents
                .Merge(this.LoadGroupEvents)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Where(events => events != this.GroupEvents)
                .Subscribe(events => this.GroupEvents = events);

            // This also fires once at subscription with the initial null. A null page, such as the
            // one returned while Group is unset, reaches AddEvents as null through the ?.
            // operator.
            this.WhenAnyValue(x => x.GroupEvents).Subscribe(x =>
                {
                    Device.BeginInvokeOnMainThread(() => { this.ChartModel.AddEvents(x?.GroupEvents); });
                });
        }

        private async Task<GroupEventsPageModel> DoFetchAndCacheGroupEventsAsync()
        {
            if (this.Group == null)
            {
                return null;
            }

            var ibradaRioService = await this._service.GetInstance();
            var groupEvents = await ibradaRioService.GetGroupEvents(
                    this.Group.Id,
                    DateTime.UtcNow.Subtract(this._daysHistory).ToString(
                        Translations.DateTimeFormat_ServerDateTime,
                        System.Globalization.CultureInfo.InvariantCulture),
                    DateTime.UtcNow.ToString(
                        Translations.DateTimeFormat_ServerDateTime,
                        System.Globalization.CultureInfo.InvariantCulture))
                .ConfigureAwait(false);

            // Expiry is absolute, 15 minutes after this call, so a load within that span reads
            // this response instead of calling the API.
            await BlobCache.LocalMachine.InsertObject(this.GroupEventsCacheKey, groupEvents, DateTimeOffset.Now.AddMinutes(15));

            return groupEvents;
        }

        private async Task<GroupEventsPageModel> DoLoadGroupEventsAsync()
        {
            if (this.Group == null)
            {
                return null;
            }

            return await BlobCache.LocalMachine.GetOrFetchObject(this.GroupEventsCacheKey, () => {
                    this.Log().Info("Group events cache miss, fetch from API");
                    return this.DoFetchAndCacheGroupEventsAsync();
                }, DateTimeOffset.Now.AddMinutes(15));
        }
    }
}
