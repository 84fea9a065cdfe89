/*
 * Shows a per-hour nutrition chart for one group over the last two days, with a local Akavache
 * cache in front of the API. Two commands produce the same NutritionPageModel. LoadChart reads
 * through the cache and calls the API only on a miss, while FetchChart always calls the API and
 * then writes the result into the cache. Both results merge into Nutrition, and each change pushes
 * the Overview into ChartModel on the main thread. Setting Group, which happens last in the
 * constructor, sets the explanation text and starts the first LoadChart.
 */
using Akavache;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;
using BradaRio.ChartModels;
using BradaRio.Demo;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using static BradaRio.Utilities.EnumExtensions;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using System.Windows.Input;
using System.Net.Http;
using System.Threading;

namespace BradaRio.ViewModels
{
    public class NutritionByHourChartViewModel : BaseChartWithGroupEventsViewModel<NutritionByHourChartModel>, IChartViewModel<NutritionPageModel>
    {

        #region Commands

        public ReactiveCommand<Unit, NutritionPageModel> FetchChart { get; private set; }

        ICommand IChartViewModel.FetchChart => FetchChart;

        public ReactiveCommand<Unit, NutritionPageModel> LoadChart { get; private set; }

        #endregion


        #region Bindable properties

        #region Title

        private string _Title;
        [Reactive]
        public string Title
        {
            get { return _Title; }
            set { this.RaiseAndSetIfChanged(ref _Title, value); }
        }

        #endregion


        #region Icon

        private string _Icon;
        [Reactive]
        public string Icon
        {
            get { return _Icon; }
            set { this.RaiseAndSetIfChanged(ref _Icon, value); }
        }

        #endregion


        #region Nutrition

        private NutritionPageModel _Nutrition;
        [Reactive]
        public NutritionPageModel Nutrition
        {
            get { return _Nutrition; }
            private set { this.RaiseAndSetIfChanged(ref _Nutrition, value); }
        }

        #endregion


        #region ExplanationText

        private string _ExplanationText;
        [Reactive]
        public string ExplanationText
        {
            get { return _ExplanationText; }
            private set { this.RaiseAndSetIfChanged(ref _ExplanationText, value); }
        }

        #endregion

        #endregion


        /// <summary>
        /// Absolute expiry moment, computed once when the instance is built, so every cache write
        /// from this instance expires at that same time rather than a fixed span after the write;
        /// for example, with 6 configured hours, a write made 5 hours later lives for only one more
        /// hour.
        /// </summary>
        private readonly DateTimeOffset _cachingDuration;
        /// <summary>
        /// Group alerts keyed by group id, loaded from the database on first use and then kept for
        /// the life of this instance, so alerts added later are not seen.
        /// </summary>
        private Dictionary<long, GroupAlertModel> _groupAlerts;

        /// <summary>
        /// Per-group key such as "NutritionByHour_42" for group 42; it is null while no group is
        /// set, which LoadChart avoids because it only runs for a non-null Group.
        /// </summary>
        private string CacheKey
        {
            get
            {
                if (this.Group == null)
                {
                    return null;
                }

                return $"NutritionByHour_{this.Group.Id}";
            }
        }

        BaseChartModel IChartViewModel.ChartModel => this.ChartModel;

        /// <summary>
        /// The two-day span passed to the base matches the two-day window that GetData requests.
        /// </summary>
        public NutritionByHourChartViewModel(GroupModel group) : base(TimeSpan.FromDays(2))
        {
            Title = Translations.Translations.Hour;
            Icon = "nutrition.png";
            _cachingDuration = DateTimeOffset.Now.AddHours(AppConfig.ChartCachingDurationInHours);

            LoadChart = ReactiveCommand.CreateFromTask(LoadChartAsync);
            LoadChart.ThrownExceptions.Subscribe(ShowLoadExceptionMessage);
            FetchChart = ReactiveCommand.CreateFromTask(FetchChartAsync);
            // Only FetchChart results are written here; LoadChart results are already stored by
            // GetOrFetchObject on a miss.
            FetchChart.ObserveOn(RxApp.MainThreadScheduler).Subscribe(CacheNutrition);
            FetchChart.ThrownExceptions.Subscribe(ShowExceptionMessage);
            // Both commands' results end in Nutrition on the main thread, which then drives
            // SetChartModelData through the subscription below.
            Observable.Merge(LoadChart, FetchChart).ObserveOn(RxApp.MainThreadScheduler).Subscribe(SetChartData);

            this.WhenAnyValue(x => x.Group).Where(x => x != null).Subscribe(DetermineExplanationText());
            this.WhenAnyValue(x => x.Group).Where(x => x != null).Select(_ => Unit.Default).InvokeCommand(LoadChart);
            this.WhenAnyValue(x => x.Nutrition).Where(x => x != null).Subscribe(SetChartModelData);

            // Assigned after all subscriptions are in place, so the Group observers above fire,
            // setting the explanation text and starting LoadChart.
            Group = group;
        }

        /// <summary>
        /// Requests the window from two days before now up to now, both in UTC and formatted with
        /// the translated server format and the invariant culture, so the device culture cannot
        /// change digits or separators.
        /// </summary>
        private async Task<NutritionPageModel> GetData()
        {
            IBradaRioApiServiceFactory apiServiceFactory = Splat.Locator.Current.GetService<IBradaRioApiServiceFactory>();
            var model = await (await apiServiceFactory.GetInstance())
                .GetNutritionByHour(
                    groupId: this.Group.Id,
                    startDate: DateTime.UtcNow.AddDays(-2).ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture),
                    endDate: DateTime.UtcNow.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture)).ConfigureAwait(false);

            return model;
        }

        private Action<GroupModel> DetermineExplanationText()
        {
            return new Action<GroupModel>((GroupModel g) =>
            {
                // Loaded lazily on the first group change rather than in the constructor.
                if(_groupAlerts == null)
                {
                    _groupAlerts = Database.Connection.Table<GroupAlertModel>().ToDictionaryForgiving((GroupAlertModel model) => model.GroupId);
                }

                GroupAlertModel groupAlert = _groupAlerts.GetValue(g.Id);
                // A group with an alert entry gets the alert explanation; a null lookup falls back
                // to the by-hour explanation.
                this.ExplanationText = groupAlert == null ? Translations.Translations.DemoExplanationNutritionByHour : Translations.Translations.DemoExplanationNutritionAlert;
            });
        }

        #region Chart methods

        #region Load chart

        private async Task<NutritionPageModel> LoadChartAsync(CancellationToken cancellationToken)
        {
            // Posted to the main thread and not awaited, so the clear may run after the steps
            // below have started.
            Device.BeginInvokeOnMainThread(() => ChartModel.Clear());
            this.Log().Info("Load nutrition chart from cache");

            // Awaited first, so group events finish loading before the nutrition data is
            // requested.
            await LoadGroupEvents.Execute();

            // On a hit the cached model is returned without an API call; on a miss
            // GetAndSetDataFromApi runs and its result is stored under the same key with the
            // instance's fixed expiry.
            var result = await BlobCache.LocalMachine.GetOrFetchObject(
                key: this.CacheKey,
                fetchFunc: GetAndSetDataFromApi,
                absoluteExpiration: this._cachingDuration);

            return result;
        }

        /// <summary>
        /// Cache-miss callback for LoadChartAsync; its return value is what Akavache stores.
        /// </summary>
        private async Task<NutritionPageModel> GetAndSetDataFromApi()
        {
            this.Log().Info("Activity chart cache miss, fetch from API");

            var model = await this.GetData();
            return model;
        }

        private void ShowLoadExceptionMessage(Exception exception)
        {
            this.Log().Warn("Could not load data");
            Helpers.ApiExceptionHandler.HandleException(exception);
        }

        #endregion Load chart


        #region Fetch chart

        /// <summary>
        /// Skips the cache on purpose; the result is not written back here, and CacheNutrition does
        /// that with the same key and expiry.
        /// </summary>
        private async Task<NutritionPageModel> FetchChartAsync(CancellationToken cancellationToken)
        {
            Device.BeginInvokeOnMainThread(() => this.ChartModel.Clear());
            this.Log().Info("Load activity chart from API");

            await this.FetchGroupEvents.Execute();

            // ConfigureAwait(false) lets the result arrive off the main thread, which is why the
            // constructor's subscribers observe on the main thread scheduler.
            var updatedData = await this.GetData().ConfigureAwait(false);
            return updatedData;
        }

        #endregion Fetch chart


        #region Set chart

        private void CacheNutrition(NutritionPageModel model)
        {
            // Uses the same key and expiry as the cache read in LoadChartAsync, so a later
            // LoadChart returns this fetched model until that expiry.
            BlobCache.LocalMachine.InsertObject(key: CacheKey, value: model, absoluteExpiration: _cachingDuration);
        }

        private void ShowExceptionMessage(Exception exception)
        {
            this.Log().Warn("Could not fetch data");
            Helpers.ApiExceptionHandler.HandleException(exception);
        }

        /// <summary>
        /// Assigning Nutrition triggers SetChartModelData through the WhenAnyValue subscription,
        /// but only when the value actually changes.
        /// </summary>
        private void SetChartData(NutritionPageModel x)
        {
            this.Nutrition = x;
        }

        private void SetChartModelData(NutritionPageModel x)
        {
            // When Overview is null, the chart stays as it was cleared at the start of the load or
            // fetch.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (x.Overview != null)
                {
                    this.ChartModel.SetNutritionData(x.Overview);
                }
            });
        }

        #endregion

        #endregion



    }
}
