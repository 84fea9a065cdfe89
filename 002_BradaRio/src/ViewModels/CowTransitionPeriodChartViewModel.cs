/*
 * Shows a 90-day transition-period chart for one animal. Assigning Animal runs LoadChart, which
 * clears the chart, loads events, then takes the data from the local cache or, on a miss, from the
 * API. FetchChart always calls the API and writes its result back to the cache. Results from both
 * commands are stored in CowTransitionPeriodPageModel on the main thread, and each non-null list
 * redraws the chart series, while the explanation text follows the animal's transition alert.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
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

namespace BradaRio.ViewModels
{
    public class CowTransitionPeriodChartViewModel : BaseChartWithEventsViewModel<CowTransitionPeriodChartModel>, IChartViewModel<List<CowTransitionPeriodPageModel>>, IChartViewModel
    {
        /// <summary>
        /// Absolute expiry computed once at construction, so every cache write from this instance
        /// expires at the same moment; with a 4-hour setting, a write made 3 hours later lives only
        /// 1 more hour.
        /// </summary>
        private readonly DateTimeOffset _cachingDuration;
        /// <summary>
        /// Used both as the base class time span and as the length of the API date range.
        /// </summary>
        private static readonly int _daysBack = 90;

        [Reactive] public string Title { get; set; }
        [Reactive] public string Icon { get; set; }
        [Reactive] public List<CowTransitionPeriodPageModel> CowTransitionPeriodPageModel { get; private set; }
        [Reactive] public string ExplanationText { get; private set; }
        public ReactiveCommand<Unit, List<CowTransitionPeriodPageModel>> FetchChart { get; private set; }
        System.Windows.Input.ICommand IChartViewModel.FetchChart => FetchChart;
        public ReactiveCommand<Unit, List<CowTransitionPeriodPageModel>> LoadChart { get; private set; }
        BaseChartModel IChartViewModel.ChartModel => ChartModel;
        public CowTransitionPeriodChartViewModel(AnimalModel animalToShow) : base(TimeSpan.FromDays(_daysBack))
        {
            Title = Translations.Translations.TransitionPeriod;
            Icon = "combo_chart.png";
            _cachingDuration = DateTimeOffset.Now.AddHours(AppConfig.ChartCachingDurationInHours);

            LoadChart = ReactiveCommand.CreateFromTask(LoadData);
            LoadChart.ThrownExceptions.Subscribe(HandleLoadError);
            FetchChart = ReactiveCommand.CreateFromTask(FetchData);
            // Only API results are written to the cache; cached loads are not written again.
            FetchChart.ObserveOn(RxApp.MainThreadScheduler).Subscribe(CacheResult);
            FetchChart.ThrownExceptions.Subscribe(HandleFetchError);
            // Load and fetch results both go through one handler, so either command replaces the
            // displayed data.
            Observable.Merge(LoadChart, FetchChart).ObserveOn(RxApp.MainThreadScheduler).Subscribe(HandleFetchResult);

            this.WhenAnyValue(x => x.Animal.TransitionAlert).Subscribe(UpdateExplanationText);
            this.WhenAnyValue(x => x.Animal).Where(x => x != null).Select(_ => Unit.Default).InvokeCommand(LoadChart);
            this.WhenAnyValue(x => x.CowTransitionPeriodPageModel).Where(x => x != null).Subscribe(UpdateChart);

            // The subscriptions above already exist, so this assignment starts the first load and
            // sets the explanation text.
            Animal = animalToShow;
        }

        /// <summary>
        /// One key per animal id, shared by the cache read in LoadData and the write in
        /// CacheResult.
        /// </summary>
        private string CacheKey => Animal == null ? null : $"CowTransitionPeriodChart_{Animal.Id}";

        private async Task<List<CowTransitionPeriodPageModel>> GetChartData(IBradaRioApiServiceFactory service)
        {
            // Invariant culture keeps the server date format independent of the device locale; the
            // range runs from 90 days before now to now, in UTC.
            var startDate = DateTime.UtcNow.AddDays(-_daysBack).ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture);
            var endDate = DateTime.UtcNow.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture);
            var api = await service.GetInstance().ConfigureAwait(false);
            var response = await api.GetAnimalTransitionPeriod(Animal.Id, startDate, endDate).ConfigureAwait(false);
            return response;
        }

        private async Task<List<CowTransitionPeriodPageModel>> LoadData(CancellationToken token)
        {
            // Posted to the main thread without waiting, so the clear may happen after later steps
            // in this method have started.
            Device.BeginInvokeOnMainThread(() =>
            {
                ChartModel.Clear();
            });

            // Events finish loading before the chart data is requested.
            await LoadEvents.Execute();

            this.Log().Info("Load CowTransitionPeriod chart from cache");
            // Returns the cached list if it is present and not expired; otherwise runs the lambda
            // and stores its result with the expiry computed at construction.
            return await BlobCache.LocalMachine.GetOrFetchObject(CacheKey, async () =>
            {
                this.Log().Info("CowTransitionPeriod chart cache miss, fetch from API");
                var service = Locator.Current.GetService<IBradaRioApiServiceFactory>();
                var response = await GetChartData(service).ConfigureAwait(false);
                return response;
            }, _cachingDuration);
        }

        private void HandleLoadError(Exception exception)
        {
            this.Log().Warn("Could not load data");
            ApiExceptionHandler.HandleException(exception);
        }

        private async Task<List<CowTransitionPeriodPageModel>> FetchData(CancellationToken token)
        {
            // Same clear as in LoadData, posted to the main thread without waiting.
            Device.BeginInvokeOnMainThread(() =>
            {
                ChartModel.Clear();
            });

            this.Log().Info("Load CowTransitionPeriod chart from API");

            // Events are fetched before the API call, as LoadData does with cached events.
            await FetchEvents.Execute();

            var service = Locator.Current.GetService<IBradaRioApiServiceFactory>();
            var response = await GetChartData(service).ConfigureAwait(false);
            return response;
        }

        private void HandleFetchError(Exception exception)
        {
            this.Log().Warn("Could not fetch data");
            ApiExceptionHandler.HandleException(exception);
        }

        private void CacheResult(List<CowTransitionPeriodPageModel> model)
        {
            BlobCache.LocalMachine.InsertObject(CacheKey, model, _cachingDuration);
        }

        private void HandleFetchResult(List<CowTransitionPeriodPageModel> x)
        {
            CowTransitionPeriodPageModel = x;
        }

        /// <summary>
        /// Sets the three series and then the date axis from the same list, all in one main-thread
        /// callback.
        /// </summary>
        private void UpdateChart(List<CowTransitionPeriodPageModel> x)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ChartModel.SetCowSerie(x);
                ChartModel.SetGroupSerie(x);
                ChartModel.SetSDSerie(x);

                ChartModel.UpdateDateAxisMinMaxAndOverlayText(x);
            });
        }

        private void UpdateExplanationText(TransitionAlertModel a)
        {
            // A null alert selects the no-alert text; any alert object selects the alert text.
            ExplanationText = a is null ? Translations.Translations.DemoExplanationCowTransitionNoAlert : Translations.Translations.DemoExplanationCowTransitionAlert;
        }
    }
}
