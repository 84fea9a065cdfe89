/*
 * Runs a debounced linked-animal search and exposes the latest page as a bindable list, along with
 * a count title and a loading flag. Each change to SearchTerm waits for one second of quiet, then
 * runs SearchCommand, which requests page 1 of 10 from the API service. Each result replaces the
 * keyed cache contents, and the cache is mirrored into SearchResults on the UI thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Models;
using BradaRio.Services;
using DynamicData;
using DynamicData.Alias;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace BradaRio.ViewModels
{
    public class DelinkingSelectCowViewModel : ReactiveObject
    {
        /// <summary>
        /// Keyed by animal Id, so entries sharing an Id within one page collapse into a single
        /// item.
        /// </summary>
        private readonly SourceCache<LinkedAnimalModel, long> _linkedAnimalsSourceList;
        private readonly ReadOnlyObservableCollection<LinkedAnimalModel> _searchResults;
        [ObservableAsProperty]
        public string Title { get; }

        [Reactive]
        public string Icon { get; set; }

        [Reactive]
        public string SearchTerm { get; set; }

        [Reactive]
        public bool IsRefreshing { get; set; }

        [Reactive]
        public int TotalResults { get; set; }

        [Reactive]
        public bool IsEmptyList { get; set; } = false;

        /// <summary>
        /// Read once in the constructor and passed to every page request.
        /// </summary>
        public bool ShowAnimalName { get; set; }
        public bool ShowAnimalNr => !ShowAnimalName;

        public ReadOnlyObservableCollection<LinkedAnimalModel> SearchResults => _searchResults;
        public ReactiveCommand<string, LinkedAnimalsPageModel> SearchCommand { get; }

        public DelinkingSelectCowViewModel()
        {
            Icon = "List.png";

            var settings = Locator.Current.GetService<SettingsService>();

            ShowAnimalName = settings.GetSetting<bool>("SettingShowAnimalName", false);

            _linkedAnimalsSourceList = new SourceCache<LinkedAnimalModel, long>(c => c.Id);
            // With a reset threshold of 25, change sets larger than that reset the bound
            // collection instead of applying item by item.
            _linkedAnimalsSourceList.Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _searchResults, 25)
                .DisposeMany()
                .Subscribe();

            SearchCommand = ReactiveCommand.CreateFromTask<string, LinkedAnimalsPageModel>(SearchImplementationAsync);
            // Failures are logged here rather than reaching ReactiveUI's default exception
            // handler.
            SearchCommand.ThrownExceptions.Subscribe(ex =>
            {
                this.Log().Warn(ex, "Exception during CowsFetchCommand");
            });

            // WhenAnyValue emits the current value at once, so a null-term search runs about one
            // second after construction. Catch keeps this pipeline alive after a failed search,
            // and Switch drops a pending search when a newer term arrives.
            this.WhenAnyValue(x => x.SearchTerm)
                .Throttle(TimeSpan.FromSeconds(1), RxApp.MainThreadScheduler)
                .Select(term => SearchCommand.Execute(term).Catch(Observable.Empty<LinkedAnimalsPageModel>()))
                .Switch()
                .Subscribe();

            // Setup title property bound to totalresults
            this.WhenAnyValue(x => x.TotalResults)
                .Select(i => $"{Translations.Translations.Delinking} ({i})")
                .ToPropertyEx(this, vm => vm.Title);

            var ripcord = Observable.Merge(this.WhenAnyValue(x => x.SearchTerm).Select(_ => true), SearchCommand.IsExecuting);

            // A true value is applied immediately, so the indicator appears as soon as typing
            // starts or a search begins.
            ripcord.Where(b => b == true).Subscribe(b => IsRefreshing = b);
            // The final value lands only after 0.5 s of silence. For example, if IsExecuting goes
            // false, IsRefreshing clears half a second later unless another change arrives.
            ripcord.Throttle(TimeSpan.FromSeconds(0.5)).ObserveOn(RxApp.MainThreadScheduler).Subscribe(b => IsRefreshing = b);

            SearchCommand.Subscribe(results =>
            {
                TotalResults = results.Total;
                IsEmptyList = TotalResults == 0;

                // Clearing and adding inside one Edit produces a single change set for the bound
                // list.
                _linkedAnimalsSourceList.Edit(innerList =>
                {
                    innerList.Clear();

                    innerList.AddOrUpdate(results.LinkedAnimals);
                });

            });
        }

        private async Task<LinkedAnimalsPageModel> SearchImplementationAsync(string searchTerm)
        {
            var bradaRioServiceFactory = Locator.Current.GetService<IBradaRioApiServiceFactory>();
            // A null, empty or whitespace-only term takes the unfiltered overload.
            if (string.IsNullOrWhiteSpace(searchTerm))
            {
                LinkedAnimalsPageModel result = await (await bradaRioServiceFactory.GetInstance()).GetLinkedAnimalPage(1, 10, ShowAnimalName).ConfigureAwait(false);
                return result;
            }
            else
            {
                LinkedAnimalsPageModel result = await (await bradaRioServiceFactory.GetInstance()).GetLinkedAnimalPage(searchTerm, 1, 10, ShowAnimalName).ConfigureAwait(false);
                return result;
            }

        }
    }
}
