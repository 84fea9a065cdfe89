/*
 * Loads the events of one animal from the API and exposes them as a bound, read-only collection.
 * Whenever CowToShow is set to a non-null value, RefreshEvents runs. Its result replaces the whole
 * contents of the source list on the main thread, and Events follows that list. IsRefreshing
 * tracks the command's execution, and it is cleared only after a short delay. On a failed request
 * the error is logged and passed to ApiExceptionHandler, and the command returns null, which
 * empties the list.
 */
using BradaRio.Demo;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
using Splat;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class CowEventsViewModel : ReactiveObject
    {
        [ReactiveUI.Fody.Helpers.Reactive]
        public AnimalModel CowToShow { get; set; }

        [ReactiveUI.Fody.Helpers.Reactive]
        public string Title { get; set; }

        [ReactiveUI.Fody.Helpers.Reactive]
        public string Icon { get; set; }

        [ReactiveUI.Fody.Helpers.Reactive]
        public bool IsRefreshing { get; set; }

        private readonly SourceList<CowEventModel> _cowEventsSourceList;
        public IObservable<int> CowEventsCountChanged;
        private readonly ReadOnlyObservableCollection<CowEventModel> _events;

        public ReadOnlyObservableCollection<CowEventModel> Events => _events;

        public ReactiveCommand<Unit, CowEventsPageModel> RefreshEvents { get; private set; }

        /// <summary>
        /// Constrcutor to be used if the event is executed by hand or the viewmodel is used only 
        /// without event handling
        /// </summary>
        public CowEventsViewModel()
        {
            Title = Translations.Translations.CowEvents;
            Icon = "CowEvents.png";

            _cowEventsSourceList = new SourceList<CowEventModel>();

            // Events mirrors the source list on the main thread. The 25 is DynamicData's reset
            // threshold: a changeset bigger than that resets the bound collection instead of being
            // applied item by item.
            _cowEventsSourceList.Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _events, 25)
                .DisposeMany()
                .Subscribe();

            // Raises the item count each time the source list changes, so consumers can react
            // without watching Events.
            CowEventsCountChanged = _cowEventsSourceList.CountChanged;

            // The result is null when CowToShow is null or the call throws; the subscriber below
            // treats null as "show no events".
            RefreshEvents = ReactiveCommand.CreateFromTask<CowEventsPageModel>(async _ =>
            {
                if (CowToShow != null)
                {
                    var factory = Locator.Current.GetService<IBradaRioApiServiceFactory>();

                    try
                    {
                        var service = await factory.GetInstance();

                        // The range runs from 1000 years before now up to now, both ends in the
                        // server's format and the invariant culture, so in effect all past events
                        // are requested.
                        var eventsPage = await service
                            .GetAnimalEvents(CowToShow.Id,
                                DateTime.UtcNow.AddYears(-1000).ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture),
                                DateTime.UtcNow.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture))
                            .ConfigureAwait(false);

                        return eventsPage;
                    }
                    catch (Exception exception)
                    {
                        this.Log().Debug("Exception during execution of CowEvents-RefreshEvents command");
                        ApiExceptionHandler.HandleException(exception);
                    }
                }

                return null;
            });

            RefreshEvents.IsExecuting
                .Where(b => b)
                .Subscribe(b =>
                {
                    IsRefreshing = true;
                });

            // SkipUntil drops the false that IsExecuting emits before the first run. Throttle
            // holds each false for 0.5 s and drops it if another false comes sooner. The value
            // arrives on a timer thread, so it is moved back to the main thread before the
            // property is set.
            RefreshEvents.IsExecuting
                .Where(b => !b)
                .SkipUntil(RefreshEvents.IsExecuting.Where(b => b))
                .Throttle(TimeSpan.FromSeconds(0.5))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(b =>
                {
                    IsRefreshing = false;
                });

            RefreshEvents.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(eventsPage =>
                {
                    // Edit sends the clear and all adds as one changeset, so Events gets a single
                    // replacement rather than an empty state followed by separate inserts.
                    _cowEventsSourceList.Edit(innerList =>
                    {
                        innerList.Clear();

                        if (eventsPage != null)
                        {
                            foreach (var cowEvent in eventsPage.CowEvents)
                            {
                                innerList.Add(cowEvent);
                            }
                        }
                    });
                });

            // Each non-null assignment of CowToShow starts a refresh, including the one made by
            // the other constructor.
            this.WhenAnyValue(x => x.CowToShow)
                .Where(x => x != null)
                .Select(model => Unit.Default)
                    .InvokeCommand(RefreshEvents);
        }

        /// <summary>
        /// Constructor to be used if the event is executed at the beginning, because of the model 
        /// available
        /// </summary>
        public CowEventsViewModel(AnimalModel CowToShow) : this()
        {
            // this() has already set up the subscriptions, so assigning CowToShow here starts the
            // first load at once.
            IsRefreshing = false;

            this.CowToShow = CowToShow;
        }
    }
}
