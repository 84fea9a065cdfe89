/*
 * Loads and shows an animal's temperatures over the last 30 days. Setting Animal runs LoadChart,
 * which reads from Akavache's local cache and fetches from the API on a miss. FetchChart always
 * goes to the API. Both commands first clear the chart and run the base class's event commands.
 * Their results are marshalled to the main thread into Temperature, and each change of Temperature
 * pushes the group and animal series into ChartModel. Exceptions from each command are logged and
 * handed to ApiExceptionHandler.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Akavache;
using BradaRio.Helpers;
using BradaRio.ChartModels;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class TemperatureChartViewModel :
        BaseChartWithEventsViewModel<TemperatureChartModel>,
        IChartViewModel<TemperaturePageModel>
    {
        /// <summary>
        /// This is an absolute moment fixed when the view model is built, not a duration. If the
        /// configured hours were 2 and the model was built at 10:00, every entry it caches would
        /// expire at 12:00, however late it was stored.
        /// </summary>
        readonly DateTimeOffset _cachingDuration = DateTimeOffset.UtcNow.AddHours(AppConfig.ChartCachingDurationInHours);

        [Reactive]
        public new string Title { get; set; }

        [Reactive]
        public new string Icon { get; set; }

        [Reactive]
        public TemperaturePageModel Temperature { get; private set; }

        [Reactive]
        public string ExplanationText { get; private set; }

        public ReactiveCommand<Unit, TemperaturePageModel> FetchChart { get; private set; }
        ICommand IChartViewModel.FetchChart => FetchChart;
        public ReactiveCommand<Unit, TemperaturePageModel> LoadChart { get; private set; }
        BaseChartModel IChartViewModel.ChartModel => ChartModel;

        public TemperatureChartViewModel(AnimalModel animalToShow) : base(TimeSpan.FromDays(30))
        {
            Title = Translations.Translations.Temperature;
            Icon = "Temp_black.png";

            LoadChart = ReactiveCommand.CreateFromTask(LoadData);
            LoadChart.ThrownExceptions.Subscribe(OnLoadError);
            FetchChart = ReactiveCommand.CreateFromTask(FetchData);
            FetchChart.ThrownExceptions.Subscribe(OnFetchError);
            // Merging both commands lets one subscriber set Temperature whichever path produced
            // the data. ObserveOn makes that property change on the UI thread.
            Observable.Merge(LoadChart, FetchChart).ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnLoadData);

            this.WhenAnyValue(x => x.Animal).Where(x => x != null).Select(_ => Unit.Default).InvokeCommand(LoadChart);
            this.WhenAnyValue(x => x.Temperature).Where(x => x != null).Subscribe(OnUpdateView);

            // Animal is assigned after the pipelines exist, so this assignment runs LoadChart and
            // fills the chart.
            Animal = animalToShow;
        }

        /// <summary>
        /// There is one cache entry per animal id. The key is null only when Animal is null.
        /// </summary>
        string CacheKey => Animal == null ? null : $"TemperatureChart_{Animal.Id}";

        async Task<TemperaturePageModel> LoadData(CancellationToken token)
        {
            Device.BeginInvokeOnMainThread(() => ChartModel.Clear());

            await LoadEvents.Execute();

            this.Log().Info("Load temperature chart from cache");
            var data = await BlobCache.LocalMachine.GetOrFetchObject(CacheKey, async () =>
            {
                this.Log().Info("Activity chart cache miss, fetch from API");
                var api = Locator.Current.GetService<IBradaRioApiServiceFactory>();

                // The query runs from 30 days before now up to now, in UTC. Both ends are
                // formatted with the invariant culture, so the device's locale does not change the
                // date text sent to the server.
                TemperaturePageModel model = await (await api.GetInstance())
                    .GetAnimalTemperature(Animal.Id,
                              DateTime.UtcNow.AddDays(-30)
                                           .ToString(Translations.Translations.DateTimeFormat_ServerDateTime,
                                                     CultureInfo.InvariantCulture),
                              DateTime.UtcNow
                                      .ToString(Translations.Translations.DateTimeFormat_ServerDateTime,
                                                CultureInfo.InvariantCulture));

                return model;
            }, _cachingDuration);

            return data;
        }

        void OnLoadError(Exception exception)
        {
            this.Log().Warn("Could not load data");
            ApiExceptionHandler.HandleException(exception);
        }

        async Task<TemperaturePageModel> FetchData(CancellationToken token)
        {
            Device.BeginInvokeOnMainThread(() => ChartModel.Clear());

            this.Log().Info("Load temperature chart from API");

            await FetchEvents.Execute();

            // The result is not written to the cache, so a later LoadChart may still return the
            // older cached copy until it expires. ConfigureAwait(false) lets the rest run off the
            // UI thread, and the merge in the constructor moves the result back.
            var data = await (await Locator.Current.GetService<IBradaRioApiServiceFactory>()
                .GetInstance()).GetAnimalTemperature(Animal.Id,
                                       DateTime.UtcNow.AddDays(-30).ToString(Translations.Translations.DateTimeFormat_ServerDateTime,
                                                                             CultureInfo.InvariantCulture),
                                       DateTime.UtcNow.ToString(Translations.Translations.DateTimeFormat_ServerDateTime,
                                                                CultureInfo.InvariantCulture))
                             .ConfigureAwait(false);

            return data;
        }

        void OnFetchError(Exception exception)
        {
            this.Log().Warn("Could not fetch data");
            ApiExceptionHandler.HandleException(exception);
        }

        void OnLoadData(TemperaturePageModel x)
        {
            Temperature = x;
        }

        void OnChangeExplanationText(string et)
        {
            ExplanationText = et;
        }

        void OnUpdateView(TemperaturePageModel x)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Both series are set inside one main-thread callback, so the chart is updated
                // from the UI thread, as the earlier Clear was.
                ChartModel.SetGroupTemperatureData(x.GroupTemperatures);
                ChartModel.SetAnimalTemperatureData(x.AnimalTemperatures);
            });
        }
    }
}
