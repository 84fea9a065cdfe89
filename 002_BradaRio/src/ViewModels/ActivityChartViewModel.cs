/*
 * Holds a month of activity, heat and rumination series for one animal and pushes them into the
 * chart model. Setting Animal runs LoadChart, which clears the chart, loads events, and reads the
 * series from the Akavache local cache, falling back to the API on a miss. FetchChart always asks
 * the API and then writes the result back under the same cache key. Results from both commands are
 * merged into ChartData, and each non-null change to it is copied into ChartModel on the main
 * thread. On any failure an empty data model is assigned, so the chart is still updated.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using System.Collections.Generic;

using System.Linq;
using System.Reactive.Linq;
using Akavache;
using BradaRio.ChartModels;
using BradaRio.Helpers;

using Splat;

using Xamarin.Forms;
using BradaRio.Models;
using System.Reactive;
using ReactiveUI.Fody.Helpers;
using BradaRio.Services;
using System.Numerics;
using System.Globalization;
using BradaRio.Translations;

namespace BradaRio.ViewModels
{
    public class ActivityChartViewModel : BaseChartWithEventsViewModel<ActivityChartModel>, IChartViewModel<ActivityChartViewModel.ActivityChartDataModel>
    {
        #region Fields and properties

        /// <summary>
        /// An absolute expiry time rather than a span: it is computed once in the constructor and
        /// reused by every cache read and write of this instance.
        /// </summary>
        private readonly DateTimeOffset _cachingDuration;

        [Reactive]
        public string? Title { get; set; }

        [Reactive]
        public string? Icon { get; set; }

        [Reactive]
        public string ExplanationText { get; private set; }

        public ReactiveCommand<Unit, ActivityChartDataModel?> FetchChart { get; }
        System.Windows.Input.ICommand IChartViewModel.FetchChart => FetchChart;

        public ReactiveCommand<Unit, ActivityChartDataModel?> LoadChart { get; }


        [Reactive] public ActivityChartDataModel? ChartData { get; private set; } = null;

        public class ActivityChartDataModel
        {
            public ActivityChartDataModel()
            {
                Active = new List<DateTimeValue>();
                Heat = new List<DateTimeValue>();
                Rumination = new List<DateTimeValue>();
            }

            public DateTime? StartTime { get; set; }
            public DateTime? EndTime { get; set; }
            public List<DateTimeValue> Active { get; set; }
            public List<DateTimeValue> Heat { get; set; }
            public List<DateTimeValue> Rumination { get; set; }
        }

        BaseChartModel IChartViewModel.ChartModel => ChartModel;

        #endregion

        public ActivityChartViewModel(AnimalModel animalToShow) : base(TimeSpan.FromDays(31))
        {
            Title = Translations.Translations.Activity;
            Icon = "combo_chart.png";
            // For example, with ChartCachingDurationInHours at 6 and the view model created at
            // 10:00, every entry this instance stores expires at 16:00, even one written at 15:00.
            _cachingDuration = DateTimeOffset.Now.AddHours(AppConfig.ChartCachingDurationInHours);

            LoadChart = ReactiveCommand.CreateFromTask(Load);
            LoadChart.ThrownExceptions.Subscribe(OnLoadError);
            FetchChart = ReactiveCommand.CreateFromTask(Fetch);
            FetchChart.ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnChartFetched);
            FetchChart.ThrownExceptions.Subscribe(OnFetchError);
            Observable.Merge(LoadChart, FetchChart).ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnChartLoaded);

            // This subscription is made before Animal is assigned below, so the assignment
            // triggers the first LoadChart; the null filter keeps Load's Animal! dereference from
            // seeing null.
            this.WhenAnyValue(x => x.Animal).Where(x => x != null).Select(_ => Unit.Default).InvokeCommand(LoadChart);
            this.WhenAnyValue(x => x.ChartData).Where(x => x != null).Subscribe(OnChartDataChanged);

            Animal = animalToShow;
        }

        /// <summary>
        /// One cache entry per animal, so switching animals never reuses another animal's series;
        /// null while no animal is set.
        /// </summary>
        private string? ActivityCacheKey => Animal == null ? null : $"ActivityChart_Activity_{Animal.Id}";

        /// <summary>
        /// Local midnight of the day 30 days before today, converted to UTC. Together with
        /// CalculateEndTime this gives 31 local calendar days.
        /// </summary>
        private static DateTime CalculateStartTime()
        {
            var start = DateTime.Now;
            start = start.Date;
            start = start.AddDays(-30);

            return start.ToUniversalTime();
        }

        /// <summary>
        /// Midnight tonight minus one second, which is 23:59:59 today local time, converted to UTC
        /// so the upper bound stays inside today.
        /// </summary>
        private static DateTime CalculateEndTime()
        {
            var time = DateTime.Now;
            time = time.Date;
            time = time.AddDays(1);
            time = time.AddSeconds(-1);

            return time.ToUniversalTime();
        }

        /// <summary>
        /// Clears the chart on the main thread and awaits LoadEvents before touching the cache, so
        /// events and series are refreshed together. The window is computed before the cache call
        /// but is only sent to the API on a miss.
        /// </summary>
        private async Task<ActivityChartDataModel?> Load(CancellationToken cancellationToken)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ChartModel.Clear();
            });

            this.Log().Info("Load activity chart and events from cache");

            await LoadEvents.Execute();

            var endTime = CalculateEndTime();
            var startTime = CalculateStartTime();

            // On a miss the factory result is stored with the shared absolute expiry. On a hit the
            // cached model keeps the StartTime and EndTime from when it was fetched.
            return await BlobCache.LocalMachine.GetOrFetchObject(ActivityCacheKey, async () =>
            {
                this.Log().Info("Activity chart cache miss activity, fetch from API");

                var gateway = Locator.Current.GetService<IBradaRioApiServiceFactory>()!;
                var api = await gateway.GetInstance();

                var x = await api.GetAnimalActivity(Animal!.Id, startTime.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture), endTime.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture))
                    .ConfigureAwait(false);

                // Each series is reduced from the window start in steps of 4. Active and heat keep
                // the maximum value per step, and rumination keeps the minimum.
                return new ActivityChartDataModel
                {
                    StartTime = startTime,
                    EndTime = endTime,
                    Active = x.Active.ReducePoints(startTime, 4, dt => dt.Max(ms => ms.Value)),
                    Heat = x.Heat.ReducePoints(startTime, 4, dt => dt.Max(ms => ms.Value)),
                    Rumination = x.Rumination.ReducePoints(startTime, 4, dt => dt.Min(ms => ms.Value))
                };
            }, _cachingDuration);
        }

        /// <summary>
        /// Assigning an empty model still raises a ChartData change. Its lists are empty rather
        /// than null, so the chart series are set to empty, while the null times skip SetMinMax.
        /// </summary>
        private void OnLoadError(Exception exception)
        {
            this.Log().Warn("Could not load data");

            ApiExceptionHandler.HandleException(exception);

            ChartData = new();
        }

        /// <summary>
        /// Same window and reduction as Load, but the cache is bypassed and events come from
        /// FetchEvents instead of LoadEvents.
        /// </summary>
        private async Task<ActivityChartDataModel?> Fetch(CancellationToken cancellationToken)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ChartModel.Clear();
            });

            this.Log().Info("Load activity chart from API");

            await FetchEvents.Execute();

            var gateway = Locator.Current.GetService<IBradaRioApiServiceFactory>()!;

            var endTime = CalculateEndTime();
            var startTime = CalculateStartTime();

            var api = await gateway.GetInstance();

            var d = await api.GetAnimalActivity(Animal!.Id, startTime.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture), endTime.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture))
                .ConfigureAwait(false);

            return new ActivityChartDataModel
            {
                StartTime = startTime,
                EndTime = endTime,
                Active = d.Active.ReducePoints(startTime, 4, dt => dt.Max(ms => ms.Value)),
                Heat = d.Heat.ReducePoints(startTime, 4, dt => dt.Max(ms => ms.Value)),
                Rumination = d.Rumination.ReducePoints(startTime, 4, dt => dt.Min(ms => ms.Value))
            };
        }

        /// <summary>
        /// Writes fresh API data back under the animal's key, so a later LoadChart returns it
        /// without a network call.
        /// </summary>
        private void OnChartFetched(ActivityChartDataModel activity)
        {
            BlobCache.LocalMachine.InsertObject(ActivityCacheKey, activity, _cachingDuration);
        }

        /// <summary>
        /// Mirrors OnLoadError, so a failed refresh leaves an empty chart instead of the previous
        /// data.
        /// </summary>
        private void OnFetchError(Exception exception)
        {
            this.Log().Warn("Could not fetch data");

            ApiExceptionHandler.HandleException(exception);

            ChartData = new();
        }

        /// <summary>
        /// Single sink for both commands, so ChartData reflects whichever command completed last.
        /// </summary>
        private void OnChartLoaded(ActivityChartDataModel data)
        {
            ChartData = data;
        }

        private void OnChartExplanationTextChanged(string et)
        {
            ExplanationText = et;
        }

        /// <summary>
        /// Only reached with a non-null model because of the filter in the constructor. The work is
        /// marshalled to the main thread, and the three series are applied only when all of them
        /// are non-null.
        /// </summary>
        private void OnChartDataChanged(ActivityChartDataModel? x)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (x.StartTime.HasValue && x.EndTime.HasValue)
                {
                    ChartModel.SetMinMax(x.StartTime.Value, x.EndTime.Value);
                }

                if (x.Active != null && x.Heat != null && x.Rumination != null)
                {
                    ChartModel.SetActivityData(x.Active);
                    ChartModel.SetHeatData(x.Heat);
                    ChartModel.SetRuminationData(x.Rumination);
                }
            });
        }
    }
}
