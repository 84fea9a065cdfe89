/*
 * Supplies one animal's cow events and group events to a chart model, either fresh from the API
 * (the Fetch commands) or from the local Akavache cache with an API fallback (the Load commands).
 * FetchEvents and LoadEvents each run their cow command and then their group command. Both cow
 * commands feed Events and both group commands feed GroupEvents through merged streams on the main
 * thread. Any change to either property hands both lists to ChartModel.AddEvents. Animal must be
 * set before a command runs, otherwise the commands yield null, and cached entries expire after 15
 * minutes.
 */
using Akavache;
using BradaRio.ChartModels;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public partial class BaseChartWithEventsViewModel<TChartModel>
        : ReactiveObject
        where TChartModel : BaseChartModelWithCowEvents, new()
    {
        private readonly IBradaRioApiServiceFactory _service;
        /// <summary>
        /// Length of the history window: every API request covers the span from now minus this
        /// value up to now.
        /// </summary>
        private readonly TimeSpan _daysHistory;

        /// <summary>
        /// Keys hold the animal id and the window length in days, so instances with different
        /// windows keep separate entries: Animal.Id 42 with a 30-day window gives
        /// "CowEvents_42_30".
        /// </summary>
        private string CowEventsCacheKey => $"CowEvents_{Animal.Id}_{_daysHistory.TotalDays}";
        private string GroupEventsCacheKey => $"AnimalGroupEvents_{Animal.Id}_{_daysHistory.TotalDays}";

        [Reactive]
        public AnimalModel Animal { get; set; }

        [Reactive]
        public CowEventsPageModel Events { get; private set; }

        [Reactive]
        public GroupEventsPageModel GroupEvents { get; private set; }

        public TChartModel ChartModel { get; }

        public ReactiveCommand<Unit, Unit> FetchEvents { get; }
        public ReactiveCommand<Unit, CowEventsPageModel> FetchCowEvents { get; }
        public ReactiveCommand<Unit, GroupEventsPageModel> FetchGroupEvents { get; }
        public ReactiveCommand<Unit, Unit> LoadEvents { get; }
        public ReactiveCommand<Unit, CowEventsPageModel> LoadCowEvents { get; }
        public ReactiveCommand<Unit, GroupEventsPageModel> LoadGroupEvents { get; }

        /// <summary>
        /// Resolves the API service factory through the Splat locator and creates ChartModel once
        /// through the new() constraint, so subclasses only choose the history window.
        /// </summary>
        protected BaseChartWithEventsViewModel(TimeSpan daysHistory)
        {
            _service = Locator.Current.GetService<IBradaRioApiServiceFactory>();
            _daysHistory = daysHistory;

            ChartModel = new TChartModel();

            FetchCowEvents = ReactiveCommand.CreateFromTask(_ => DoFetchAndCacheCowEventsAsync());
            // Subscribing to ThrownExceptions keeps a failed fetch away from ReactiveUI's default
            // exception handler; the failure is logged and passed on to ApiExceptionHandler
            // instead.
            FetchCowEvents.ThrownExceptions.Subscribe(exception =>
            {
                LogHost.Log(this).Warn($"Could not fetch cow events");
                ApiExceptionHandler.HandleException(exception);
            });

            FetchGroupEvents = ReactiveCommand.CreateFromTask(_ => DoFetchAndCacheGroupEventsAsync());
            FetchGroupEvents.ThrownExceptions.Subscribe(exception =>
            {
                LogHost.Log(this).Warn($"Could not fetch group events");
                ApiExceptionHandler.HandleException(exception);
            });

            // Awaiting Execute passes an inner failure upward: if the cow fetch throws, the group
            // fetch does not run and FetchEvents' handler also receives the exception.
            FetchEvents = ReactiveCommand.CreateFromTask(async () =>
            {
                await FetchCowEvents.Execute();
                await FetchGroupEvents.Execute();
            });

            FetchEvents.ThrownExceptions.Subscribe(exception =>
            {
                LogHost.Log(this).Warn($"Could not fetch events");
                ApiExceptionHandler.HandleException(exception);
            });

            LoadCowEvents = ReactiveCommand.CreateFromTask(_ => DoLoadCowEventsAsync());
            LoadCowEvents.ThrownExceptions.Subscribe(exception =>
            {
                LogHost.Log(this).Warn($"Could not load cow events");
                ApiExceptionHandler.HandleException(exception);
            });

            LoadGroupEvents = ReactiveCommand.CreateFromTask(_ => DoLoadGroupEventsAsync());
            LoadGroupEvents.ThrownExceptions.Subscribe(exception =>
            {
                LogHost.Log(this).Warn($"Could not load group events");
                ApiExceptionHandler.HandleException(exception);
            });

            LoadEvents = ReactiveCommand.CreateFromTask(async () =>
            {
                await LoadCowEvents.Execute();
                await LoadGroupEvents.Execute();
            });
            // Unlike the other commands, this handler only logs, because the inner load commands
            // have already given the exception to ApiExceptionHandler.
            LoadEvents.ThrownExceptions.Subscribe(exception => LogHost.Log(this).Warn(exception, $"Could not load events"));

            // Combine
            Observable.Merge(FetchCowEvents, LoadCowEvents).ObserveOn(RxApp.MainThreadScheduler).Where(events => events != Events).Subscribe(events => Events = events);
            // Results are applied on the main thread, and the Where filter drops a result that is
            // the same reference as the current value, so no redundant property change fires.
            Observable.Merge(FetchGroupEvents, LoadGroupEvents).ObserveOn(RxApp.MainThreadScheduler).Where(events => events != GroupEvents).Subscribe(events => GroupEvents = events);

            // Let chart model get in sync
            this.WhenAnyValue(x => x.Events, x => x.GroupEvents).Subscribe(x => Device.BeginInvokeOnMainThread(() => ChartModel.AddEvents(x.Item1?.CowEvents, x.Item2?.GroupEvents)));
        }

        /// <summary>
        /// Returns null without calling the API when no animal is set. The property merge then sets
        /// Events to null unless it already is null.
        /// </summary>
        private async Task<CowEventsPageModel> DoFetchAndCacheCowEventsAsync()
        {
            if (Animal == null)
            {
                return null;
            }

            // Fetch from API
            var service = await _service.GetInstance();
            // With a 7-day window at 12:00 UTC, the request runs from 12:00 seven days earlier to
            // now. Both bounds use the server date format in the invariant culture, so the device
            // locale does not change the strings.
            var events = await service.GetAnimalEvents(Animal.Id, (DateTime.UtcNow - _daysHistory).ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture), DateTime.UtcNow.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture)).ConfigureAwait(false);
            // Cache
            await BlobCache.LocalMachine.InsertObject(CowEventsCacheKey, events, DateTimeOffset.Now.AddMinutes(15));

            return events;
        }

        /// <summary>
        /// Same flow as the cow version, but it uses the group-events endpoint and
        /// GroupEventsCacheKey.
        /// </summary>
        private async Task<GroupEventsPageModel> DoFetchAndCacheGroupEventsAsync()
        {
            if (Animal == null)
            {
                return null;
            }

            // Fetch from API
            var service = await _service.GetInstance();
            var groupEvents = await service.GetAnimalGroupEvents(Animal.Id, (DateTime.UtcNow - _daysHistory).ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture), DateTime.UtcNow.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture)).ConfigureAwait(false);
            // Cache
            await BlobCache.LocalMachine.InsertObject(GroupEventsCacheKey, groupEvents, DateTimeOffset.Now.AddMinutes(15));

            return groupEvents;
        }

        private async Task<CowEventsPageModel> DoLoadCowEventsAsync()
        {
            // The check must come before GroupEventsCacheKey or CowEventsCacheKey is built,
            // because both keys read Animal.Id.
            if (Animal == null)
            {
                return null;
            }

            // GetOrFetchObject returns an unexpired cached value when there is one. On a miss it
            // calls the fetch method, which queries the API and caches the result, and then stores
            // the returned value under the same key with a 15-minute expiry.
            var events = await BlobCache.LocalMachine.GetOrFetchObject(CowEventsCacheKey, () =>
            {
                LogHost.Log(this).Info("Animal events cache miss, fetch from API");
                return DoFetchAndCacheCowEventsAsync();
            }, DateTimeOffset.Now.AddMinutes(15));

            return events;
        }

        /// <summary>
        /// Group-events counterpart of DoLoadCowEventsAsync, with the same null handling and cache
        /// fallback.
        /// </summary>
        private async Task<GroupEventsPageModel> DoLoadGroupEventsAsync()
        {
            if (Animal == null)
            {
                return null;
            }

            var groupEvents = await BlobCache.LocalMachine.GetOrFetchObject(GroupEventsCacheKey, () =>
            {
                LogHost.Log(this).Info("Group events cache miss, fetch from API");
                return DoFetchAndCacheGroupEventsAsync();
            }, DateTimeOffset.Now.AddMinutes(15));

            return groupEvents;
        }
    }
}
