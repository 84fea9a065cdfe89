/*
 * Drives a 30-day nutrition chart for one animal. Setting Animal runs LoadChart, which clears the
 * chart and loads events, then returns the cached page model or fetches it from the API on a cache
 * miss. FetchChart always goes to the API and writes its result back to the local cache. Results
 * from both commands are merged on the main thread into CowNutrition and the explanation text, and
 * each non-null CowNutrition is pushed into the chart series. Failures of either command are
 * logged and passed to the shared API exception handler.
 */
using Akavache;
using BradaRio.ChartModels;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Windows.Input;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Xamarin.Forms;
using BradaRio.Helpers;
using Splat;
using System.Threading.Tasks;
using System.Threading;
using System.Globalization;
using BradaRio.Core;

namespace BradaRio.ViewModels
{
    public class CowNutritionChartViewModel : BaseChartWithEventsViewModel<CowNutritionChartModel>, IChartViewModel<CowNutritionPageModel>
    {
        /// <summary>
        /// An absolute expiry computed once at construction, so every cache entry written by this
        /// instance expires at the same moment rather than a fixed time after each write.
        /// </summary>
        readonly DateTimeOffset _cachingDuration = DateTimeOffset.Now.AddMinutes(Constants.DashboardExpirationMinute);
        string _Title;
        public string Title { get { return _Title; } set { this.RaiseAndSetIfChanged(ref _Title, value); } }

        string _Icon;
        public string Icon { get { return _Icon; } set { this.RaiseAndSetIfChanged(ref _Icon, value); } }

        CowNutritionPageModel _CowNutrition;
        public CowNutritionPageModel CowNutrition
        {
            get => _CowNutrition;
            private set => this.RaiseAndSetIfChanged(ref _CowNutrition, value);
        }

        string _ExplanationText;
        public string ExplanationText
        {
            get => _ExplanationText;
            private set => this.RaiseAndSetIfChanged(ref _ExplanationText, value);
        }

        /// <summary>
        /// Bypasses the cache, and its results also refresh the cache in OnChartDataFetched.
        /// </summary>
        public ReactiveCommand<Unit, CowNutritionPageModel> FetchChart { get; private set; }
        public ReactiveCommand<Unit, CowNutritionPageModel> LoadChart { get; private set; }
        ICommand IChartViewModel.FetchChart => FetchChart;
        BaseChartModel IChartViewModel.ChartModel => ChartModel;

        /// <summary>
        /// The base receives the same 30 days that GetChartData uses as its request window.
        /// </summary>
        public CowNutritionChartViewModel(AnimalModel animalToShow) : base(TimeSpan.FromDays(30))
        {
            Title = Translations.Translations.Nutrition;
            Icon = "nutrition.png";

            LoadChart = ReactiveCommand.CreateFromTask(LoadCowNutritionChart);
            LoadChart.ThrownExceptions.Subscribe(HandleException);
            FetchChart = ReactiveCommand.CreateFromTask(FetchCowNutritionChart);
            FetchChart.ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnChartDataFetched);
            FetchChart.ThrownExceptions.Subscribe(HandleFetchException);
            // Both commands feed one stream, so a cached load and an API fetch update the view
            // model in the same way.
            var chartData = Observable.Merge(LoadChart, FetchChart).ObserveOn(RxApp.MainThreadScheduler);
            chartData.Subscribe(UpdateViewModel);
            chartData.Subscribe(UpdateExplanationText);

            // This is subscribed before Animal is assigned below, so the initial assignment
            // already runs LoadChart, while a null Animal starts nothing.
            this.WhenAnyValue(x => x.Animal).Where(x => x != null).Select(_ => Unit.Default).InvokeCommand(LoadChart);
            this.WhenAnyValue(x => x.CowNutrition).Where(x => x != null).Subscribe(UpdateDashboardModel);

            Animal = animalToShow;
        }

        /// <summary>
        /// Null while no animal is set; otherwise there is one cache entry per animal id, so animal
        /// 42 uses CowNutritionChart_42.
        /// </summary>
        string CacheKey =>
              Animal == null ? null : $"CowNutritionChart_{Animal.Id}";

        /// <summary>
        /// Requests the span from the local date minus 30 days up to the local date, both formatted
        /// with the server date format under the invariant culture.
        /// </summary>
        private async Task<CowNutritionPageModel> GetChartData()
        {
            var apiService = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance();
            CowNutritionPageModel cowNutrition = await apiService.GetAnimalNutrition(Animal.Id
                , DateTime.Now.Date.AddDays(-30).ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture)
                , DateTime.Now.Date.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture));
            return cowNutrition;
        }

        async Task<CowNutritionPageModel> LoadCowNutritionChart(CancellationToken _)
        {
            // Clearing is posted to the UI thread and not awaited, so it may run after the load
            // below has started.
            Device.BeginInvokeOnMainThread(() =>
            {
                ChartModel.Clear();
            });

            // Events are loaded before the nutrition data, and a failure here ends the command
            // with an exception.
            await LoadEvents.Execute();
            this.Log().Info("Load cow-nutrition chart from cache");

            // Returns the cached model for this animal if it is present and unexpired; otherwise
            // the factory result is stored with the shared expiry and then returned.
            return await BlobCache.LocalMachine.GetOrFetchObject(CacheKey, async () =>
            {
                this.Log().Info("cow-nutrition chart cache miss, fetch from API");

                CowNutritionPageModel cowNutrition = await GetChartData();

                return cowNutrition;
            }, _cachingDuration);
        }

        void HandleException(Exception exception)
        {
            this.Log().Warn($"Could not load data");
            ApiExceptionHandler.HandleException(exception);
        }

        async Task<CowNutritionPageModel> FetchCowNutritionChart(CancellationToken _)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ChartModel.Clear();
            });

            this.Log().Info("Load cow-nutrition chart from API");
            await FetchEvents.Execute();

            var apiService = Locator.Current.GetService<IBradaRioApiServiceFactory>();
            var cowNutrition = await GetChartData();

            return cowNutrition;
        }

        /// <summary>
        /// Runs on the main thread after each successful fetch and overwrites the cached entry
        /// without awaiting the write.
        /// </summary>
        void OnChartDataFetched(CowNutritionPageModel model)
        {
            BlobCache.LocalMachine.InsertObject(CacheKey, model, _cachingDuration);
        }

        void HandleFetchException(Exception exception)
        {
            this.Log().Warn($"Could not fetch data");
            ApiExceptionHandler.HandleException(exception);
        }

        void UpdateViewModel(CowNutritionPageModel x) => CowNutrition = x;

        /// <summary>
        /// Sets the same fixed translation whatever the model holds.
        /// </summary>
        void UpdateExplanationText(CowNutritionPageModel a)
        {
            ExplanationText = Translations.Translations.DemoExplanationCowNutrition;
        }

        /// <summary>
        /// Sets both the animal's and the group's nutrition series, and the group data also feeds
        /// the SD series.
        /// </summary>
        void UpdateDashboardModel(CowNutritionPageModel x)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ChartModel.SetCowNutritionData(x.CowNutritions);
                ChartModel.SetGroupNutritionData(x.GroupNutritions);
                ChartModel.SetSDSerie(x.GroupNutritions);
            });
        }
    }
}
