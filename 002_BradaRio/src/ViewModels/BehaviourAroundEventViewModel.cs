/*
 * Shows how cow behaviour develops around one kind of cow event over the last PeriodInMonths
 * months. LoadChart reads the result from the local cache and calls the API only on a miss.
 * FetchChart always calls the API and writes the answer back to the cache. Both clear the chart
 * first and both feed Behaviour on the main thread, and a non-null Behaviour is then handed to
 * ChartModel on the UI thread. Changing PeriodInMonths triggers LoadChart again, and the cache key
 * includes the period, so each period is cached separately.
 */
namespace BradaRio.ViewModels
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Threading.Tasks;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Akavache;
    using BradaRio.ChartModels;
    using BradaRio.Enums;
    using BradaRio.Helpers;
    using BradaRio.Models;
    using BradaRio.Services;
    using BradaRio.Translations;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using Splat;
    using Xamarin.Forms;

    public class BehaviourAroundEventViewModel
        : ReactiveObject, IChartViewModel<BehaviorAroundEventPageModel>, IEnableLogger
    {
        [Reactive]
        public string Title { get; private set; }

        [Reactive]
        public string Icon { get; private set; }

        [Reactive]
        public int PeriodInMonths { get; set; }

        [Reactive]
        public BehaviorAroundEventPageModel Behaviour { get; set; }

        [Reactive]
        public string ExplanationText { get; private set; }

        public string EventName { get; }

        public BehaviourAroundEventChartModel ChartModel { get; }

        BaseChartModel IChartViewModel.ChartModel => this.ChartModel;

        public ReactiveCommand<Unit, BehaviorAroundEventPageModel> FetchChart { get; }

        ICommand IChartViewModel.FetchChart => this.FetchChart;

        public ReactiveCommand<Unit, BehaviorAroundEventPageModel> LoadChart { get; }

        /// <summary>
        /// With event name E and a 6-month period the key is "BehaviourAroundEventChart_E_6".
        /// </summary>
        private string BehaviourAroundEventCacheKey => "BehaviourAroundEventChart_" + this.EventName + "_" + this.PeriodInMonths;

        /// <summary>
        /// This is computed once when the view model is built, so every insert uses the same
        /// absolute expiry: if the model is created at 09:00, data cached at 20:00 still expires at
        /// 09:00 the next day.
        /// </summary>
        private readonly DateTimeOffset _cachingDuration = DateTimeOffset.Now.AddDays(1);

        public BehaviourAroundEventViewModel(CowEvent cowEvent, string icon)
        {
            // The enum's name, not the localized title, goes into the cache key and the API
            // request.
            this.EventName = cowEvent.ToString();
            this.Title = cowEvent.ToLocalizedString();
            this.Icon = icon;

            this.PeriodInMonths = 3;

            this.ChartModel = new BehaviourAroundEventChartModel(cowEvent);

            this.LoadChart = ReactiveCommand.CreateFromTask(async _ =>
                {
                    // Clear is posted to the UI thread so the old chart disappears while the new
                    // data loads.
                    Device.BeginInvokeOnMainThread(this.ChartModel.Clear);
                    this.Log().Info("Load behaviour around dry off chart from cache");
                    return await BlobCache.LocalMachine.GetOrFetchObject(this.BehaviourAroundEventCacheKey, async () =>
                    {
                        this.Log().Info("Activity chart cache miss, fetch from API");
                        return await this.GetData();
                    }, this._cachingDuration);
                });

            this.LoadChart.ThrownExceptions.Subscribe(exception =>
            {
                this.Log().Warn("Could not load data");
                ApiExceptionHandler.HandleException(exception);
            });

            this.FetchChart = ReactiveCommand.CreateFromTask(async _ => {
                Device.BeginInvokeOnMainThread(this.ChartModel.Clear);
                this.Log().Info("Load activity chart from API");

                return await this.GetData().ConfigureAwait(false);
            });

            // Caches each API result under the key for the period that is current when the result
            // arrives, which is what a later LoadChart with that period will find.
            this.FetchChart.ObserveOn(RxApp.MainThreadScheduler).Subscribe(activity =>
            {
                BlobCache.LocalMachine.InsertObject(this.BehaviourAroundEventCacheKey, activity, this._cachingDuration);
            });

            this.FetchChart.ThrownExceptions.Subscribe(exception =>
            {
                this.Log().Warn("Could not fetch data");
                ApiExceptionHandler.HandleException(exception);
            });

            this.LoadChart.Merge(this.FetchChart)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(behaviour => this.Behaviour = behaviour);


            this.WhenAnyValue(x => x.Behaviour).Where(x => x != null).Subscribe(x =>
                {
                    Device.BeginInvokeOnMainThread(
                        () => { this.ChartModel.SetBehaviour(x.BehaviorsAroundEvent); });
                });


            // WhenAnyValue emits the current period at once, so this starts a load right away and
            // again after every period change.
            this.WhenAnyValue(x => x.PeriodInMonths)
                .Select(_ => Unit.Default)
                .InvokeCommand(this.LoadChart);

            // Subscribing is what runs the command. The empty error handler stops a failure from
            // surfacing here, since ThrownExceptions already logs and handles it.
            this.LoadChart.Execute().Subscribe(_ => { }, _ => { });
        }

        private async Task<BehaviorAroundEventPageModel> GetData()
        {
            var service = Locator.Current.GetService<IBradaRioApiServiceFactory>();
            var ibradaRioService = await service.GetInstance();
            // The window runs from PeriodInMonths calendar months before now up to now. Both ends
            // are in UTC and formatted with the invariant culture, so the text sent to the server
            // never depends on the device locale.
            var behaviorAroundEvent = await ibradaRioService.GetBehaviorAroundEvent(
                    this.EventName,
                    DateTime.UtcNow.AddMonths(-this.PeriodInMonths).ToString(
                        Translations.DateTimeFormat_ServerDateTime,
                        System.Globalization.CultureInfo.InvariantCulture),
                    DateTime.UtcNow.ToString(
                        Translations.DateTimeFormat_ServerDateTime,
                        System.Globalization.CultureInfo.InvariantCulture))
                .ConfigureAwait(false);

            return behaviorAroundEvent;
        }
    }
}
