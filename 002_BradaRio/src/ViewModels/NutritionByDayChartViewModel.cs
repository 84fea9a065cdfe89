/*
 * Drives a chart of one group's nutrition by day over the last 25 days. Assigning Group fills the
 * explanation text and runs LoadChart, which clears the chart, loads group events, then returns
 * the cached page model or fetches it from the API on a cache miss. FetchChart skips the cache and
 * writes its result back to the local blob cache. Results from both commands are set into
 * Nutrition on the main thread, and each non-null Nutrition pushes its Overview into the chart
 * model. Failures of either command are logged and passed to the API exception handler.
 */
using Akavache;
using BradaRio.ChartModels;
using BradaRio.Demo;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BradaRio.Utilities;
using Splat;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class NutritionByDayChartViewModel: BaseChartWithGroupEventsViewModel<NutritionByDayChartModel>,
    IChartViewModel<NutritionPageModel>, IChartViewModel
    {
        /// <summary>
        /// An absolute expiry computed once in the constructor, so every cache write by this
        /// instance ends at the same moment; if the configured duration is 6 hours and the view
        /// model is built at 10:00, entries expire at 16:00 however late they are written.
        /// </summary>
        private readonly DateTimeOffset _cachingDuration;
        /// <summary>
        /// Filled from the database on the first non-null group, keyed by group id, and kept for
        /// the life of the instance, so alerts stored later are not seen.
        /// </summary>
        private Dictionary<long, GroupAlertModel> _groupAlerts;
        [Reactive] public string Title { get; set; }

        [Reactive] public string Icon { get; set; }

        [Reactive] public NutritionPageModel Nutrition { get; private set; }
        
        [Reactive] public string ExplanationText { get; private set; }
        
        public ReactiveCommand<Unit, NutritionPageModel> FetchChart { get; private set; }

        System.Windows.Input.ICommand IChartViewModel.FetchChart => FetchChart;

        public ReactiveCommand<Unit, NutritionPageModel> LoadChart { get; private set; }

        BaseChartModel IChartViewModel.ChartModel => ChartModel;

        /// <summary>
        /// LoadChart reads the cache first (LoadChartAsync); FetchChart always asks the API
        /// (FetchChartAsync).
        /// </summary>
        public NutritionByDayChartViewModel(GroupModel group) : base(TimeSpan.FromDays(25))
        {
            Title = Translations.Translations.Day;
            Icon = "nutrition.png";
            _cachingDuration = DateTimeOffset.Now.AddHours(AppConfig.ChartCachingDurationInHours);

            LoadChart = ReactiveCommand.CreateFromTask(LoadChartAsync);
            LoadChart.ThrownExceptions.Subscribe(OnLoadFailed);
            FetchChart = ReactiveCommand.CreateFromTask(FetchChartAsync);
            FetchChart.ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnChartFetched);
            FetchChart.ThrownExceptions.Subscribe(OnFetchFailed);
            // A cached load and a forced fetch both end here, so Nutrition is updated the same way
            // whichever command ran.
            Observable.Merge(LoadChart, FetchChart).ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnNutritionProcessed);

            this.WhenAnyValue(x => x.Group).Where(x => x != null).Subscribe(DetermineExplanationText());
            this.WhenAnyValue(x => x.Group).Where(x => x != null).Select(_ => Unit.Default).InvokeCommand(LoadChart);
            this.WhenAnyValue(x => x.Nutrition).Where(x => x != null).Subscribe(OnNutritionChanged);

            // Assigned after the subscriptions above so that the first group already sets the
            // explanation text and starts the initial load.
            Group = group;
        }

        /// <summary>
        /// One entry per group id, so different groups never share cached data; the key is null
        /// while no group is set.
        /// </summary>
        private string CacheKey =>
            Group == null ? null : $"NutritionByDay_{Group.Id}";
        
        /// <summary>
        /// Requests the window from 25 days before today through today, both as date-only strings
        /// in invariant culture; run on day D, it asks for D-25 to D.
        /// </summary>
        private async Task<NutritionPageModel> GetData()
        {
            var serviceFactory = Locator.Current.GetService<IBradaRioApiServiceFactory>();
            var service = await serviceFactory.GetInstance();
            return await service.GetNutritionByDay(
                Group.Id,
                DateTime.Now.Date.AddDays(-25).ToString(Translations.Translations.DateTimeFormat_DateOnly_Sortable, CultureInfo.InvariantCulture),
                DateTime.Now.Date.ToString(Translations.Translations.DateTimeFormat_DateOnly_Sortable, CultureInfo.InvariantCulture));
        }

        private Action<GroupModel> DetermineExplanationText()
        {
            return g =>
            {
                if (_groupAlerts == null)
                {
                    _groupAlerts = Database.Connection.Table<GroupAlertModel>()
                        .ToDictionaryForgiving(model => model.GroupId);
                }
                    

                // When the lookup yields null the group gets the plain by-day explanation,
                // otherwise the alert explanation.
                var prediction = _groupAlerts.GetValue(g.Id);
                ExplanationText = prediction == null 
                    ? Translations.Translations.DemoExplanationNutritionByDay 
                    : Translations.Translations.DemoExplanationNutritionAlert;
            };
        }
        
        private async Task<NutritionPageModel> LoadChartAsync(CancellationToken arg)
        {
            // The clear is only queued to the main thread and not awaited, so it can run after the
            // work below has started.
            Device.BeginInvokeOnMainThread(() => ChartModel.Clear());
            LogHost.Log(this).Info("Load nutrition chart from cache");

            // Group events are awaited before the chart data is read.
            await LoadGroupEvents.Execute();
            return await BlobCache.LocalMachine.GetOrFetchObject(CacheKey, async () =>
            {
                LogHost.Log(this).Info("Activity chart cache miss, fetch from API");
                var data = await GetData();
                return data;
            }, _cachingDuration);
        }

        private void OnLoadFailed(Exception exception)
        {
            LogHost.Log(this).Warn("Could not load data");
            ApiExceptionHandler.HandleException(exception);
        }

        private async Task<NutritionPageModel> FetchChartAsync(CancellationToken arg)
        {
            Device.BeginInvokeOnMainThread(() => ChartModel.Clear());
            LogHost.Log(this).Info("Load activity chart from API");
            
            await FetchGroupEvents.Execute();
            var data = await GetData().ConfigureAwait(false);
            return data;
        }

        private void OnChartFetched(NutritionPageModel model)
        {
            // Only fetched results are written here; cache misses in LoadChart are stored by
            // GetOrFetchObject itself.
            BlobCache.LocalMachine.InsertObject(CacheKey, model, _cachingDuration);
        }

        private void OnFetchFailed(Exception exception)
        {
            LogHost.Log(this).Warn("Could not fetch data");
            ApiExceptionHandler.HandleException(exception);
        }

        private void OnNutritionProcessed(NutritionPageModel x)
        {
            Nutrition = x;
        }

        private void OnNutritionChanged(NutritionPageModel x)
        {
                Device.BeginInvokeOnMainThread(() =>
                {   
                    // A page model without an overview leaves the chart as it was cleared.
                    if (x.Overview != null)
                    {
                        ChartModel.SetNutritionData(x.Overview);
                    }
                });
        }
    }
}
