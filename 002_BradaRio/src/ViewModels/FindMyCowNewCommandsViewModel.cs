/*
 * Backs a screen for sending find-my-cow commands. The user searches the locally stored animals
 * that have a device id, picks some, chooses or creates a reason, and sets a start time and a
 * duration, then posts one command per picked animal to the remote API. Three DynamicData source
 * lists (search results, selected animals, reasons) are each bound on the main-thread scheduler to
 * a read-only collection for the view. Reasons are loaded from the API when the object is built.
 * Every command except GoToNextPageCommand forwards its exception messages to the Error subject.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

using DynamicData;
using DynamicData.Binding;

using BradaRio.Models;
using BradaRio.Services;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Splat;

namespace BradaRio.ViewModels
{
    public class FindMyCowNewCommandsViewModel : ReactiveObject
    {
        /// <summary>
        /// Rebuilt as a whole on every SearchText change; the view reads it through SearchResults.
        /// </summary>
        private readonly SourceList<AnimalModel> _searchResultsSourceList;
        private readonly ReadOnlyObservableCollection<AnimalModel> _searchResults;

        /// <summary>
        /// Public so callers can edit the selection directly; its count drives whether
        /// GoToNextPageCommand can run.
        /// </summary>
        public readonly SourceList<AnimalModel> SelectedAnimalsSourceList;
        private readonly ReadOnlyObservableCollection<AnimalModel> _selectedAnimals;
        /// <summary>
        /// Filled by LoadReasonsCommand, grown by SaveNewReasonCommand and shrunk by
        /// DeleteReasonCommand.
        /// </summary>
        public readonly SourceList<FmcReasonDto> ReasonsSourceList;
        private readonly ReadOnlyObservableCollection<FmcReasonDto> _reasons;

        #region Properties

        [Reactive]
        public string SearchText { get; set; }

        public ReadOnlyObservableCollection<AnimalModel> SearchResults
        {
            get { return _searchResults; }
        }

        public ReactiveCommand<Unit, Unit> ClearSearchCommand { get; }

        public ReadOnlyObservableCollection<AnimalModel> SelectedAnimals
        {
            get { return _selectedAnimals; }
        }

        public ReactiveCommand<AnimalModel, Unit> AddAnimalCommand { get; }
        public ReactiveCommand<AnimalModel, Unit> RemoveAnimalCommand { get; }

        public ReactiveCommand<Unit, Unit> SendCommandsCommand { get; }

        public ReactiveCommand<string, FmcReasonDto> SaveNewReasonCommand { get; }

        public ReactiveCommand<long, long> DeleteReasonCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToNextPageCommand { get; }
        public ReactiveCommand<Unit, IList<FmcReasonDto>> LoadReasonsCommand { get; private set; }

        public ReadOnlyObservableCollection<FmcReasonDto> Reasons
        {
            get { return _reasons; }
        }

        [Reactive]
        public string NewReason { get; set; }

        [Reactive]
        public FmcReasonDto SelectedReason { get; set; }

        [Reactive]
        public DateTime StartAt { get; set; }

        [Reactive]
        public int DurationInHours { get; set; }

        /// <summary>
        /// Together with MaxDurationInHours, sets the range SendCommandsCommand accepts; a
        /// DurationInHours of 1 through 12 passes.
        /// </summary>
        public int MinDurationInHours => 1;
        public int MaxDurationInHours => 12;

        /// <summary>
        /// Receives exception messages from the commands' ThrownExceptions handlers, so the view
        /// has one stream of errors to show.
        /// </summary>
        [Reactive]
        public System.Reactive.Subjects.Subject<string> Error { get; private set; }
        #endregion

        public FindMyCowNewCommandsViewModel(int[]? initialAnimalIds = null)
        {
            SearchText = string.Empty;
            StartAt = DateTime.Now;
            // Starting at 1 keeps the duration inside the accepted range from the first moment.
            DurationInHours = 1;

            // Created before any command exists, because the ThrownExceptions handlers below push
            // into it.
            Error = new System.Reactive.Subjects.Subject<string>();

            _searchResultsSourceList = new SourceList<AnimalModel>();
            // DisposeMany disposes items that implement IDisposable once they are removed from the
            // list.
            _searchResultsSourceList.Connect()
                .ObserveOn(RxApp.MainThreadScheduler!)
                .Bind(out _searchResults)
                .DisposeMany()
                .Subscribe();

            SelectedAnimalsSourceList = new SourceList<AnimalModel>();
            SelectedAnimalsSourceList.Connect()
                .ObserveOn(RxApp.MainThreadScheduler!)
                .Bind(out _selectedAnimals)
                .DisposeMany()
                .Subscribe();

            ReasonsSourceList = new SourceList<FmcReasonDto>();
            ReasonsSourceList.Connect()
                .ObserveOn(RxApp.MainThreadScheduler!)
                .Bind(out _reasons)
                .DisposeMany()
                .Subscribe();

            // Loaded once here, and only animals with a DeviceId, since a command needs one for
            // its MacAddress; later database changes are not picked up.
            AllAnimals = Database.Connection.Table<AnimalModel>()
                .Where(model => model.DeviceId != null)
                .ToList();

            var allGroups = Database.Connection.Table<GroupModel>().ToList();
            foreach (var animalModel in AllAnimals)
                animalModel.PhysicalGroupName = allGroups.FirstOrDefault(model => model.Id == animalModel.Group)?.Name;

            // WhenAnyValue emits the current value at once, so the empty text yields an empty
            // result list right away. The query runs again only when SearchText changes, not when
            // the selection changes.
            this
                .WhenAnyValue(model => model.SearchText)
                .Select(s =>
                {
                    return AllAnimals
                        .Where(model =>
                        {
                            // Already selected animals, a blank search and null entries never
                            // appear in the results.
                            if (SelectedAnimals.Contains(model)
                                || string.IsNullOrWhiteSpace(s)
                                || model == null)
                            {
                                return false;
                            }

                            // Case-insensitive substring match against the group name, the animal
                            // number as text, or the device id.
                            return (model.PhysicalGroupName != null && model.PhysicalGroupName.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0)
                                || (model.AnimalNr != null && model.AnimalNr.ToString().IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0)
                                || (model.DeviceId != null && model.DeviceId.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0);
                        })
                        .OrderByDescending(model => model.AnimalNr != null && model.AnimalNr.ToString() == s)
                        .ThenByDescending(model => model.PhysicalGroupName != null && model.PhysicalGroupName == s)
                        .ThenBy(model => model.AnimalNr)
                        .Take(50)
                        .ToList();
                })
                .Subscribe(list =>
                {
                    // Edit applies the clear and the refill as a single change set.
                    _searchResultsSourceList.Edit(innerList =>
                    {
                        innerList.Clear();
                        innerList.AddRange(list);
                    });
                });

            ClearSearchCommand = ReactiveCommand.Create(() =>
            {
                SearchText = string.Empty;
            });

            ClearSearchCommand
                .ThrownExceptions
                .Subscribe(exception =>
                {
                    Error.OnNext(exception.Message);
                });

            AddAnimalCommand = ReactiveCommand.Create<AnimalModel>(model =>
            {
                SelectedAnimalsSourceList.Add(model);

                // Clearing the text re-runs the search with a blank value and empties the results,
                // which also drops the animal just added.
                SearchText = string.Empty;
            });

            AddAnimalCommand
                .ThrownExceptions
                .Subscribe(exception =>
                {
                    Error.OnNext(exception.Message);
                });

            RemoveAnimalCommand = ReactiveCommand.Create<AnimalModel>(model =>
            {
                SelectedAnimalsSourceList.Remove(model);
            });

            RemoveAnimalCommand
                .ThrownExceptions
                .Subscribe(exception =>
                {
                    Error.OnNext(exception.Message);
                });

            // The body is empty; the command is enabled only while at least one animal is
            // selected.
            GoToNextPageCommand = ReactiveCommand.Create(() => { }, SelectedAnimalsSourceList.CountChanged.Select(i => i > 0));

            LoadReasonsCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // The API factory is resolved from the Splat locator on every execution, as in the
                // other API commands.
                var api = Splat.Locator.Current.GetService<IBradaRioApiServiceFactory>();
                var service = await api.GetInstance();

                var list = await service.GetFindMyCowCommandReasons().ConfigureAwait(false);

                return list;
            });

            LoadReasonsCommand
                .Subscribe(list =>
                {
                    // The fetched list replaces all reasons, including any added locally before.
                    this.ReasonsSourceList.Edit(innerList =>
                    {
                        innerList.Clear();
                        innerList.Add(list);
                    });
                });

            LoadReasonsCommand
                .ThrownExceptions
                .Subscribe(exception =>
                {
                    Error.OnNext(exception.Message);
                });

            // Builds one FmcNewCommandModel per selected animal, all sharing the same reason,
            // start time and duration. The duration is DurationInHours * 60, so 3 hours becomes
            // 180. After a successful post it syncs the commands into the local database.
            SendCommandsCommand = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    var api = Splat.Locator.Current.GetService<IBradaRioApiServiceFactory>();
                    var service = await api.GetInstance();

                    await service.PostNewFindMyCowCommands(SelectedAnimals.Select(model => new FmcNewCommandModel()
                        {
                            MacAddress = model.DeviceId,
                            Duration = DurationInHours * 60,
                            Reason = SelectedReason.Reason,
                            StartAt = StartAt
                        })
                        .ToList()
                    ).ConfigureAwait(false);

                    // Because of ConfigureAwait(false) above, this step may run off the UI thread.
                    await PeriodicWebserviceCall.SyncFindMyCowCommands(Database.Connection, api, false).ConfigureAwait(false);
                },
                this.WhenAnyValue(
                    x => x.SelectedReason,
                    x => x.DurationInHours,
                    (sr, duration) =>
                    {
                        // Enabled when the selected reason has non-blank text and the duration is
                        // between 1 and 12; the number of selected animals is not checked here.
                        return !string.IsNullOrWhiteSpace(sr?.Reason)
                               && duration >= MinDurationInHours
                               && duration <= MaxDurationInHours;
                    }
                )
            );

            SendCommandsCommand
                .ThrownExceptions
                .Subscribe(exception =>
                {
                    LogHost.Log(this).Error(exception, "Error in SendCommandsCommand");

                    Error.OnNext(exception.Message);
                });

            // The string parameter is not used; the text sent is the NewReason property. It can
            // run only when that text is 3 to 25 characters long, so "Lame" passes and "ab" does
            // not.
            SaveNewReasonCommand = ReactiveCommand.CreateFromTask<string, FmcReasonDto>(
                async s =>
                {
                    var api = Splat.Locator.Current.GetService<IBradaRioApiServiceFactory>();
                    var service = await api.GetInstance();

                    var newReason = await service.CreateFindMyCowCommandReason(NewReason)
                        .ConfigureAwait(false);

                    return newReason;
                },
                this.WhenAnyValue(x => x.NewReason, (s) => !string.IsNullOrWhiteSpace(s) && s.Length >= 3 && s.Length <= 25)
            );

            SaveNewReasonCommand
                .Subscribe(newReason =>
                {
                    // On success the input is cleared, the reason is added, and it is selected,
                    // which can enable SendCommandsCommand if the duration is valid.
                    NewReason = string.Empty;

                    ReasonsSourceList.Add(newReason);

                    SelectedReason = newReason;
                });

            SaveNewReasonCommand
                .ThrownExceptions
                .Subscribe(exception =>
                {
                    Error.OnNext(exception.Message);
                });

            // Returns the id it was given so the subscriber below knows which reason to remove; it
            // has no can-execute condition.
            DeleteReasonCommand = ReactiveCommand.CreateFromTask<long, long>(
                async id =>
                {
                    var api = Splat.Locator.Current.GetService<IBradaRioApiServiceFactory>();
                    var service = await api.GetInstance();

                    await service.DeleteFindMyCowCommandReason(id)
                        .ConfigureAwait(false);

                    return id;
                }
            );

            DeleteReasonCommand
                .Subscribe(deletedReasonId =>
                {
                    // Every reason with the matching Id is removed, duplicates included; ToList
                    // takes a snapshot before the source list changes.
                    var deletedReasons = this
                        .Reasons
                        .Where(x => x.Id == deletedReasonId)
                        .ToList();

                    ReasonsSourceList.RemoveMany(deletedReasons);
                });

            DeleteReasonCommand
                .ThrownExceptions
                .Subscribe(exception =>
                {
                    LogHost.Log(this).Error(exception, "Error in DeleteReasonCommand");

                    Error.OnNext(exception.Message);
                });

            // Preselects the given ids, but only those found in AllAnimals; ids of animals without
            // a device or unknown ids are skipped.
            if (initialAnimalIds != null)
                SelectedAnimalsSourceList
                    .Edit(innerList =>
                    {
                        innerList.Clear();
                        innerList.Add(AllAnimals.Where(model => initialAnimalIds.Contains(model.Id)));
                    });

            // The empty error handler keeps a failed load from throwing here; the exception still
            // reaches Error through ThrownExceptions.
            LoadReasonsCommand.Execute()
                .Subscribe(_ => { }, _ => { });
        }

        /// <summary>
        /// The search reads this on every query, so replacing it changes later results, though not
        /// the list already shown.
        /// </summary>
        public ICollection<AnimalModel> AllAnimals { get; set; }
    }
}
