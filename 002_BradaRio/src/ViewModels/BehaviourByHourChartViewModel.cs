/*
 * Drives an hourly behaviour chart for one animal over the last 24 hours. LoadChart reads the data
 * from the local Akavache cache and calls the API only on a miss, while FetchChart always calls
 * the API and writes its result back to the cache. Results from both commands are merged into
 * Behaviour, and each non-null value is passed to the chart model on the main thread. Assigning
 * Animal starts LoadChart, and the animal's alert level chooses the explanation text.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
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
using AlertLevel = BradaRio.Enums.AlertLevel;

namespace BradaRio.ViewModels
{
    public class BehaviourByHourChartViewModel : ReactiveObject, IChartViewModel<BehaviourPageModel>, IChartViewModel
    {
        private readonly DateTimeOffset _cachingDuration;

        public BehaviourByHourChartViewModel(AnimalModel animalToShow)
        {
            Title = Translations.Translations.Hour;
            Icon = "BehaviourGraph.png";
            // This is an absolute expiry fixed once, 15 minutes after construction, and every
            // cache write reuses it. An entry written 14 minutes in therefore lives for only one
            // more minute.
            _cachingDuration = DateTimeOffset.Now.AddMinutes(15);

            ChartModel = new BehaviourByHourChartModel();

            LoadChart = ReactiveCommand.CreateFromTask(async _ =>
            {
                Device.BeginInvokeOnMainThread(() => { ChartModel.Clear(); });
                this.Log().Info("Load BehaviourByHour chart and events from cache");
                // CacheKey is read when the command runs, so it follows the current Animal. For Id
                // 42 the key is "BehaviourByHourChart_42".
                return await BlobCache.LocalMachine.GetOrFetchObject(CacheKey,
                    async () =>
                    {
                        this.Log().Info("BehaviourByHour chart cache miss, fetch from API");
                        var api = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance();
                        // The window is the 24 hours ending now in UTC. Invariant culture keeps
                        // the date format sent to the server independent of the device locale.
                        return await api.GetAnimalBehaviourByHour(Animal.Id,
                            DateTime.UtcNow.AddHours(-24)
                                .ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture),
                            DateTime.UtcNow.ToString(Translations.Translations.DateTimeFormat_ServerDateTime,
                                CultureInfo.InvariantCulture));
                    },
                    _cachingDuration);
            });
            // With a subscriber here, load errors are logged and handed to the shared handler
            // instead of going to ReactiveUI's default exception handler.
            LoadChart.ThrownExceptions.Subscribe(exception =>
            {
                this.Log().Warn("Could not load data");
                ApiExceptionHandler.HandleException(exception);
            });

            FetchChart = ReactiveCommand.CreateFromTask(async _ =>
            {
                Device.BeginInvokeOnMainThread(() => { ChartModel.Clear(); });

                this.Log().Info("Load BehaviourByHour chart from API");
                var api = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance();

                return await api.GetAnimalBehaviourByHour(Animal.Id,
                    DateTime.UtcNow.AddHours(-24)
                        .ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture),
                    DateTime.UtcNow.ToString(Translations.Translations.DateTimeFormat_ServerDateTime,
                        CultureInfo.InvariantCulture)).ConfigureAwait(false);
            });

            FetchChart
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(model =>
            {
                // Caching the fresh result means a later LoadChart returns it. It lasts until the
                // same shared expiry, not a new 15 minutes.
                BlobCache.LocalMachine.InsertObject(CacheKey, model, _cachingDuration);
            });
            FetchChart.ThrownExceptions.Subscribe(exception =>
            {
                this.Log().Warn("Could not fetch data");

                ApiExceptionHandler.HandleException(exception);
            });

            // Both commands write to the same Behaviour, so whichever finishes last determines
            // what the chart shows.
            Observable.Merge(LoadChart, FetchChart)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x => Behaviour = x);

            // A missing alert is treated like a Normal level and gets the normal explanation.
            this.WhenAnyValue(x => x.Animal.Alert)
                .Subscribe(et =>
                    ExplanationText = (et == null || et.HealthLevel == AlertLevel.Normal)
                        ? Translations.Translations.DemoExplanationCowBehaviorHourly
                        : Translations.Translations.DemoExplanationCowBehaviorHourlyHealthAlert);

            // Runs LoadChart on every change to a non-null Animal. The initial null that
            // WhenAnyValue emits on subscription is filtered out.
            this
                .WhenAnyValue(x => x.Animal)
                .Where(x => x != null)
                .Select(model => Unit.Default)
                .InvokeCommand(LoadChart);

            this.WhenAnyValue(x => x.Behaviour)
                .Where(x => x != null)
                .Subscribe(x => { Device.BeginInvokeOnMainThread(() => { ChartModel.SetData(x.Behaviour); }); });

            // Animal is assigned last so all the subscriptions above already exist. This
            // assignment then triggers the first load and sets the explanation text.
            Animal = animalToShow;
        }

        [Reactive] public string Title { get; set; }
        [Reactive] public string Icon { get; set; }
        [Reactive] public AnimalModel Animal { get; set; }
        /// <summary>
        /// The explicit interface member exposes the same FetchChart as a plain ICommand for
        /// callers that only know IChartViewModel.
        /// </summary>
        ICommand IChartViewModel.FetchChart => FetchChart;

        public ReactiveCommand<Unit, BehaviourPageModel> LoadChart { get; private set; }
        [Reactive] public BehaviourPageModel Behaviour { get; private set; }
        [Reactive] public string ExplanationText { get; private set; }

        /// <summary>
        /// Returns null while no animal is set. LoadChart is only triggered once Animal is
        /// non-null, so it never reads this null.
        /// </summary>
        private string CacheKey => Animal == null ? null : "BehaviourByHourChart_" + Animal.Id;
        public ReactiveCommand<Unit, BehaviourPageModel> FetchChart { get; private set; }
        BaseChartModel IChartViewModel.ChartModel => ChartModel;
        public BehaviourByHourChartModel ChartModel { get; }
    }
}
