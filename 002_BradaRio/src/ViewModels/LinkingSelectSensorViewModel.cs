/*
 * View model for choosing a sensor to link: SearchCommand fetches the first page of ten linkable
 * devices from the API service resolved through Splat, filtered by a term if one is given. Changes
 * to SearchTerm are throttled for one second, and terms arriving while the command cannot execute
 * are grouped so only the latest is sent once CanExecute reports true. Each result replaces the
 * contents of a SourceCache that is bound to SearchResults on the main thread. IsRefreshing and
 * ListVisible are derived from term changes, command execution and the result count.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using BradaRio.Models;
using DynamicData;
using BradaRio.Services;
using Splat;

namespace BradaRio.ViewModels
{
    public class LinkingSelectSensorViewModel : ReactiveObject
    {
        [ObservableAsProperty]
        public string Title { get; }

        [Reactive]
        public string Icon { get; set; }

        public int CowId { get; set; }

        public string PreviousMacAddress { get; set; }

        [Reactive]
        public string AnimalNrOrName { get; set; }

        [Reactive]
        public string SearchTerm { get; set; }

        [Reactive]
        public bool IsRefreshing { get; set; }

        [Reactive]
        public int TotalResults { get; set; }

        [Reactive]
        public bool ListVisible { get; set; }

        [Reactive]
        public bool IsEmptyList { get; set; }

        public ReadOnlyObservableCollection<LinkableDeviceDto> SearchResults => _searchResults;

        public ReactiveCommand<string, LinkableDevicesDto> SearchCommand { get; }

        readonly ReadOnlyObservableCollection<LinkableDeviceDto> _searchResults;

        /// <summary>
        /// Keyed by MAC address, so two devices with the same address in one result end up as a
        /// single entry.
        /// </summary>
        SourceCache<LinkableDeviceDto, string> _linkableDevicesSourceList { get; } = new SourceCache<LinkableDeviceDto, string>(c => c.MacAddress);

        public LinkingSelectSensorViewModel()
        {
            Icon = "List.png";

            // Subscribe to the list of linkable devices
            _linkableDevicesSourceList
                .Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _searchResults)
                .DisposeMany()
                .Subscribe();

            // Command to fetch linkable devices
            SearchCommand = ReactiveCommand.CreateFromTask<string, LinkableDevicesDto>(async searchTerm =>
            {
                // The factory is looked up on every execution rather than once in the constructor.
                var client = Locator.Current.GetService<IBradaRioApiServiceFactory>();

                // A null, empty or whitespace-only term uses the unfiltered overload, so clearing
                // the search box lists devices again instead of searching for blanks.
                if (string.IsNullOrWhiteSpace(searchTerm))
                {
                    var clientInstance = await client.GetInstance();

                    var results = await clientInstance.GetLinkableDevicesPage(1, 10).ConfigureAwait(false);
                    return results;
                }
                else
                {
                    var clientInstance = await client.GetInstance();

                    var results = await clientInstance.GetLinkableDevicesPage(searchTerm, 1, 10).ConfigureAwait(false);
                    return results;
                }
            });

            //Log exceptions
            SearchCommand.ThrownExceptions.Subscribe(
                ex => this.Log().Warn(ex, "Exception during GetLinkableDevicesPage")
            );

            //Perform search on search term change
            this.WhenAnyValue(x => x.SearchTerm)
                .Throttle(TimeSpan.FromSeconds(1), RxApp.MainThreadScheduler)
                .GroupByUntil(_ => System.Reactive.Unit.Default, g => g.Select(_ => SearchCommand.CanExecute.Where(b => b)).Switch())
                .Select(g => g.Aggregate((string)null, (dict, val) => val))
                .Switch()
                .InvokeCommand(SearchCommand);

            // TotalResults starts at 0, so the title shows "(0)" until the first result arrives; a
            // Total of 37 gives "(37)".
            this.WhenAnyValue(x => x.TotalResults)
                .Select(i => $"{Translations.Translations.LinkingSensor} ({i})")
                .ToPropertyEx(this, vm => vm.Title);

            // Workaround to turn off "Searching" indicator by delaying it.
            //https://github.com/reactiveui/ReactiveUI/issues/1027
            IObservable<bool> loadingSpinnerDebounce = Observable.Merge(
                            //Request new value
                            this.WhenAnyValue(x => x.SearchTerm).Select(_ => true),
                            SearchCommand.IsExecuting
                );

            // True values pass straight through so the spinner appears without delay when typing
            // starts or a request begins.
            loadingSpinnerDebounce
                .Where(b => b)
                .Subscribe(b => IsRefreshing = b);
            // The latest value is applied only after half a second without a new one, so the false
            // from IsExecuting ending turns the spinner off with a short delay.
            loadingSpinnerDebounce
                .Throttle(TimeSpan.FromSeconds(.5))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(b => IsRefreshing = b);

            // when Refreshing or a list present show a list
            this.WhenAnyValue(x => x.IsRefreshing, x => x.IsEmptyList, (isRefreshing, isEmpty) => isRefreshing || !isEmpty)
                .Subscribe(b => ListVisible = b);

            // when list is refreshed load all results into the source cache
            // the bound _searchResults gets refreshed as well
            SearchCommand.Subscribe(results =>
            {
                // Total is the server's overall count, so it can exceed the ten devices actually
                // loaded.
                TotalResults = results.Total;
                // Emptiness is judged from Total, not from the number of loaded items.
                IsEmptyList = TotalResults == 0;

                _linkableDevicesSourceList.Edit(innerList =>
                {
                    // Clearing inside the same Edit drops devices from the previous search, and
                    // subscribers receive the clear and the new items as one change set.
                    innerList.Clear();
                    innerList.AddOrUpdate((results.LinkableDevices));
                });
            });
        }
    }

}
