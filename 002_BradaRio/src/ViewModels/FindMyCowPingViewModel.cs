/*
 * Tracks one animal's device on a proximity search screen and turns its radio pings into seven
 * coloured rings plus a status image and label. AddPing converts each reading into an estimated
 * distance in metres and stores it with a UTC timestamp in a locked history. UpdateColors, called
 * with a counter, prunes that history and gives each ring a level from 0 to 3. It also picks the
 * out-of-range image and text from the current Command, beeps when the innermost ring lights and
 * logs a Found action to the database at most every five minutes. Setting Command loads its action
 * log into a keyed cache from which Done, DoneAt, DoneLevel and Found are derived. When an
 * AnimalDataCache is given, Device is looked up by IeeeAddress whenever the address changes or the
 * cache refreshes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using BradaRio.Demo;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using DynamicData;
using ReactiveUI;
using Splat;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged by hand through its own helpers; Dispose ends the device lookup
    /// subscription.
    /// </summary>
    public class FindMyCowPingViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Holds the action log entries of the current Command, keyed by Id so a reload of the same
        /// rows replaces them rather than duplicating them; Done and Found are both derived from
        /// it.
        /// </summary>
        private readonly SourceCache<FmcCommandActionLogModel, int> _commandsSourceList;
        private IDisposable _deviceSubscription;
        private bool _wasFoundBefore = false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each subscriber attaches its own handler to PropertyChanged and removes it when the
        /// subscription is disposed; it yields only the property name, which the constructor
        /// filters to react to IeeeAddress and Command changes.
        /// </summary>
        public IObservable<string> WhenPropertyChanged =>
            Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    h => PropertyChanged += h,
                    h => PropertyChanged -= h)
                .Select(x => x.EventArgs.PropertyName);

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Used by the ring level setters so a level change also refreshes the matching colour
        /// string, which has no setter of its own.
        /// </summary>
        protected void OnPropertiesChanged(params string[] propertyNames)
        {
            foreach (var propertyName in propertyNames)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private FindMyCowSettings _parentViewModel;

        /// <summary>
        /// The constructor throws ArgumentNullException when this is null; every distance, hold,
        /// fade and threshold calculation reads these settings, so it must stay set.
        /// </summary>
        private FindMyCowSettings ParentViewModel
        {
            get => _parentViewModel;
            set
            {
                _parentViewModel = value;
                OnPropertyChanged();
            }
        }

        private string _ieeeAddress;

        /// <summary>
        /// Changing this triggers a new device lookup in the cache subscription set up in the
        /// constructor; an empty value clears Device.
        /// </summary>
        public string IeeeAddress
        {
            get => _ieeeAddress;
            set
            {
                _ieeeAddress = value;
                OnPropertyChanged();
            }
        }

        private FmcCommandDatabaseModel _command;

        /// <summary>
        /// Assigning a non-null value reloads the action log from the database; assigning null
        /// leaves the previous log and its derived Done and Found values in place.
        /// </summary>
        public FmcCommandDatabaseModel Command
        {
            get => _command;
            set
            {
                _command = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// These four are written only by the action log subscriptions in the constructor.
        /// </summary>
        private bool _done;
        private DateTime? _doneAt;
        private int? _doneLevel;
        private DateTime? _found;

        public bool Done
        {
            get => _done;
            private set
            {
                _done = value;
                OnPropertyChanged();
            }
        }

        public DateTime? DoneAt
        {
            get => _doneAt;
            private set
            {
                _doneAt = value;
                OnPropertyChanged();
            }
        }

        public int? DoneLevel
        {
            get => _doneLevel;
            private set
            {
                _doneLevel = value;
                OnPropertyChanged();
            }
        }

        public DateTime? Found
        {
            get => _found;
            private set
            {
                _found = value;
                OnPropertyChanged();
            }
        }

        private int _lqi;

        public int Lqi
        {
            get => _lqi;
            set
            {
                _lqi = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds, per ring, the last UTC time a qualifying ping was seen; it stays null until the
        /// ring is first reached, which keeps that ring at level 0 instead of fading.
        /// </summary>
        private System.DateTime?[] LastInRange = new DateTime?[7];

        /// <summary>
        /// Holds the estimated distance in metres for each ping with its UTC time; AddPing and
        /// UpdateColors both lock on this list so additions and pruning never interleave.
        /// </summary>
        private ICollection<(DateTime timestamp, double distance)> _pingHistory =
            new List<(DateTime timestamp, double distance)>();

        private DeviceModel _device;
        private bool _isOpen;

        public DeviceModel Device
        {
            get => _device;
            private set
            {
                _device = value;
                OnPropertyChanged();
            }
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Ring levels run from 0 to 3; UpdateColors is the only writer in this class and never
        /// produces a value outside that range.
        /// </summary>
        private int _range1ColorLevel = 0;
        private int _range2ColorLevel = 0;
        private int _range3ColorLevel = 0;
        private int _range4ColorLevel = 0;
        private int _range5ColorLevel = 0;
        private int _range6ColorLevel = 0;
        private int _range7ColorLevel = 0;

        public int Range1ColorLevel
        {
            get => _range1ColorLevel;
            set
            {
                _range1ColorLevel = value;
                OnPropertiesChanged(nameof(Range1ColorLevel), nameof(Range1Color));
            }
        }

        /// <summary>
        /// Picks one of four colour strings by level, so the level must stay between 0 and 3; rings
        /// 1 and 2 share one set, rings 3 and 4 another, rings 5 and 6 a third, and ring 7 has its
        /// own, with level 0 the same entry for every ring.
        /// </summary>
        public string Range1Color => new string[] { "#00000000", "#6600FF00", "#AA00FF00", "#FF00FF00" }[Range1ColorLevel];

        public int Range2ColorLevel
        {
            get => _range2ColorLevel;
            set
            {
                _range2ColorLevel = value;
                OnPropertiesChanged(nameof(Range2ColorLevel), nameof(Range2Color));
            }
        }

        public string Range2Color => new string[] { "#00000000", "#6600FF00", "#AA00FF00", "#FF00FF00" }[Range2ColorLevel];

        public int Range3ColorLevel
        {
            get => _range3ColorLevel;
            set
            {
                _range3ColorLevel = value;
                OnPropertiesChanged(nameof(Range3ColorLevel), nameof(Range3Color));
            }
        }

        public string Range3Color => new string[] { "#00000000", "#66FFFF00", "#AAFFFF00", "#FFFFFF00" }[Range3ColorLevel];

        public int Range4ColorLevel
        {
            get => _range4ColorLevel;
            set
            {
                _range4ColorLevel = value;
                OnPropertiesChanged(nameof(Range4ColorLevel), nameof(Range4Color));
            }
        }

        public string Range4Color => new string[] { "#00000000", "#66FFFF00", "#AAFFFF00", "#FFFFFF00" }[Range4ColorLevel];

        public int Range5ColorLevel
        {
            get => _range5ColorLevel;
            set
            {
                _range5ColorLevel = value;
                OnPropertiesChanged(nameof(Range5ColorLevel), nameof(Range5Color));
            }
        }

        public string Range5Color => new string[] { "#00000000", "#66FF7F00", "#AAFF7F00", "#FFFF7F00" }[Range5ColorLevel];

        public int Range6ColorLevel
        {
            get => _range6ColorLevel;
            set
            {
                _range6ColorLevel = value;
                OnPropertiesChanged(nameof(Range6ColorLevel), nameof(Range6Color));
            }
        }

        public string Range6Color => new string[] { "#00000000", "#66FF7F00", "#AAFF7F00", "#FFFF7F00" }[Range6ColorLevel];

        public int Range7ColorLevel
        {
            get => _range7ColorLevel;
            set
            {
                _range7ColorLevel = value;
                OnPropertiesChanged(nameof(Range7ColorLevel), nameof(Range7Color));
            }
        }

        public string Range7Color => new string[] { "#00000000", "#66FF0000", "#AAFF0000", "#FFFF0000" }[Range7ColorLevel];


        /// <summary>
        /// Set to the UTC time ring 7 first drops to level 0 and cleared as soon as it lights
        /// again; while set, UpdateColors chooses Image and LabelText from the Command state, and
        /// while null it clears both.
        /// </summary>
        private DateTime? _outOfRangeSince;

        public DateTime? OutOfRangeSince
        {
            get => _outOfRangeSince;
            set
            {
                _outOfRangeSince = value;
                OnPropertyChanged();
            }
        }

        private string _labelText;

        public string LabelText
        {
            get => _labelText;
            set
            {
                _labelText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// None is also used for an expired command, so it does not by itself mean the animal is in
        /// range.
        /// </summary>
        public enum ImageState
        {
            None,
            OutOfRange,
            NotConfirmed,
            Waiting,
        }

        private ImageState _image;

        public ImageState Image
        {
            get => _image;
            set
            {
                _image = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set at the end of every UpdateColors call to the value passed in, after all other
        /// updates.
        /// </summary>
        private long _counter;

        public long Counter
        {
            get => _counter;
            set
            {
                _counter = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Takes the animal number, else the registration number, else the raw address, then a
        /// space and, when the parent shows group names and one exists, the group in brackets.
        /// Animal number 123 in group B gives "123 (B)", or "123 " with a trailing space when no
        /// group is shown. Being computed, it refreshes only through explicit PropertyChanged calls
        /// for Name.
        /// </summary>
        public string Name =>
            (Device?.Animal?.AnimalNr?.ToString() ??
             Device?.Animal?.RegistrationNr ??
             IeeeAddress) +
            " " +
            (ParentViewModel?.ShowGroupName == true && !string.IsNullOrEmpty(Device?.Animal?.PhysicalGroupName)
                ? "("+ Device?.Animal?.PhysicalGroupName + ")"
                :string.Empty);
        
        /// <summary>
        /// Starts at the minimum date so the first update with ring 1 lit beeps at once.
        /// </summary>
        private DateTime _lastbeeptime = DateTime.MinValue;


        /// <param name="animalDataCache">optional parameter, leave empty if no realtime device updates are required. Useful for tests.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public FindMyCowPingViewModel(FindMyCowSettings parentViewModel, AnimalDataCache animalDataCache)
        {
            _commandsSourceList = new SourceCache<FmcCommandActionLogModel, int>(c => c.Id);

            // Publish shares one connection to the cache between the two pipelines below instead
            // of connecting once for each.
            var publishedCoomands = _commandsSourceList.Connect()
                    .Publish();
            
            ParentViewModel = parentViewModel ?? throw new ArgumentNullException();
            // Entries with other actions, such as Found, never change these three properties; a
            // Done after an Undo marks the command done again.
            publishedCoomands.ToCollection()
                .Select(items => items
                    .Where(model => model.Action == FmcCommandActions.Done ||model.Action == FmcCommandActions.Undo)
                    .OrderByDescending(model => model.TimeStamp)
                    .FirstOrDefault()
                )
                .Subscribe(item =>
                {
                    // With no Done or Undo entry, the state is reset to not done. Only the newest of
                    // the two counts.
                    if (item == null)
                    {
                        Done = false;
                        DoneAt = null;
                        DoneLevel = null;
                    }
                    else
                    {
                        switch (item.Action)
                        {
                            case FmcCommandActions.Done:
                                Done = true;
                                DoneAt = item.TimeStamp;
                                DoneLevel = item.DoneLevel;
                                break;
                            // Undo clears Done and DoneAt but leaves DoneLevel at its last value.
                            case FmcCommandActions.Undo:
                                Done = false;
                                DoneAt = null;
                                break;
                        }
                    }
                });
            
            // Found becomes the timestamp of the newest Found entry, or null when the log has
            // none, which lets UpdateColors log a new Found straight away.
            publishedCoomands.ToCollection().Select(items => items
                .Where(model => model.Action == FmcCommandActions.Found)
                .OrderByDescending(model => model.TimeStamp)
                .FirstOrDefault(model => model.Action == FmcCommandActions.Found)?.TimeStamp)
                .Subscribe(value => Found = value);
            
            // Starts the shared connection only once both pipelines are attached, so each sees
            // every change set from then on.
            publishedCoomands.Connect();
            
            if (animalDataCache != null)
            {
                // The device is looked up again whenever the address changes or the cache
                // refreshes, until Dispose detaches this model from the cache.
                _deviceSubscription = Observable.Merge(
                        WhenPropertyChanged.Where(propertyName =>
                                                          propertyName == nameof(IeeeAddress))
                                           .Select(_ => Unit.Default),
                        Observable.FromEventPattern(handler => animalDataCache.OnRefreshed += handler,
                                                    handler => animalDataCache.OnRefreshed -= handler)
                                  .Select(_ => Unit.Default)
                    )
                    .Select(_ =>
                    {
                        // An empty or null address gives a null Device rather than a lookup.
                        if (string.IsNullOrEmpty(IeeeAddress))
                        {
                            return null;
                        }

                        return animalDataCache.GetDeviceByMacAddress(IeeeAddress);
                    })
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Do(model =>
                    {
                        // The lookup runs on whichever thread raised the trigger, but Device and
                        // the Name refresh are applied on the main thread scheduler.
                        Device = model;
                        InvalidateName();
                    })
                    .Subscribe();
            }

            // ParentViewModel is already non-null here, so this re-raises Name whenever the
            // parent's ShowGroupName changes, and once on subscription with its current value.
            this.WhenAnyValue(model => model.ParentViewModel.ShowGroupName)
                .Subscribe(b => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))));
            
            // Loads the log whenever Command is assigned, even with the same value, since the
            // setter raises the event unconditionally.
            this.WhenPropertyChanged
                .Where(propertyName => propertyName ==nameof(Command))
                .Subscribe(_ =>
                {
                    ReloadCommandActions();
                });
        }

        /// <summary>
        /// Also called by UpdateColors after it inserts a Found entry, so the derived Found value
        /// catches up.
        /// </summary>
        public void ReloadCommandActions()
        {
            if (Command == null)
            {
                return;
            }

            // Do not use SELECT in case the source list is the same as AnimalDataCache
            var commands = Database.Connection.Table<FmcCommandActionLogModel>()
                .Where(model => model.CommandId == Command.CommandId)
                .ToList();

            // Clearing and adding inside one Edit publishes a single change set, so the Done and
            // Found pipelines never see the log momentarily empty.
            _commandsSourceList.Edit(innerList =>
                {
                    innerList.Clear();
                    innerList.AddOrUpdate(commands);
                }
            );
        }

        /// <summary>
        /// Converts the reading to metres before storing it, so later changes to the parent's
        /// antenna or calibration settings do not alter pings already in the history.
        /// </summary>
        public void AddPing(int lqi, int txPowerLevel)
        {
            var normalizedLqi = GetNormalizedLqi(lqi, txPowerLevel);
            var distance = GetDistance(normalizedLqi);
            
            lock (_pingHistory)
            {
                _pingHistory.Add((DateTime.UtcNow, distance));
            }
        }

        /// <summary>
        /// Translates the LQI into a distance in Meters using the settings on the parentViewModel.
        /// Make sure the LQI is normalized by calling GetNormalizedLqi first!
        /// </summary>
        /// <returns>the estimated distance in meters</returns>
        public double GetDistance(int lqi)
        {
            // The distance is 1 metre at Lqi1m and doubles for every LqiDelta2x step away from it:
            // with Lqi1m 200, LqiDelta2x -12 and an Lqi of 176, (176 - 200) / -12 is 2 and the
            // result is 4. The double cast avoids integer division.
            return Math.Pow(2, (lqi - ParentViewModel.Lqi1m) / (double)ParentViewModel.LqiDelta2x);
        }

        public int GetNormalizedLqi(int lqi, int txLevel)
        {
            // Subtracts three units per unit of transmit level plus antenna dBm: an Lqi of 180
            // with transmit level 4 and antenna dBm 2 becomes 180 - 6 * 3 = 162.
            return lqi - (txLevel + ParentViewModel.SelectedAntenna.Dbm) * 3;
        }

        public void UpdateColors(long counter)
        {
            var now = DateTime.UtcNow;
            // History is kept for three times the hold setting, which outlasts every ring's window
            // of hold plus at most 0.6 seconds once the hold is at least 0.3 seconds; with a hold
            // of 2 seconds, pings older than 6 seconds are dropped.
            var maxHoldTime = now.AddSeconds(-ParentViewModel.SelectedHold * 3);

            lock (_pingHistory)
            {
                // Cleanup old values
                var old = _pingHistory.Where(tuple => tuple.timestamp < maxHoldTime).ToList();
                // Old entries are first collected into a separate list because removing from the
                // history while enumerating it would throw.
                foreach (var valueTuple in old)
                {
                    _pingHistory.Remove(valueTuple);
                }

                int[] colorLevels = new int[7];

                for (int i = 0; i < 7; i++)
                {
                    // Each outer ring waits 0.1 seconds longer and accepts a distance
                    // SelectedScale times larger than the one before. With SelectedFound 1,
                    // SelectedScale 2 and SelectedHold 2, ring 1 needs a ping under 1 metre within
                    // 2 seconds and ring 7 one under 64 metres within 2.6 seconds.
                    var holdTime = now.AddSeconds(-(ParentViewModel.SelectedHold + 0.1 * i));
                    var minDistance = ParentViewModel.SelectedFound * Math.Pow(ParentViewModel.SelectedScale, i);

                    var isFound = _pingHistory.Any(tuple =>
                        tuple.timestamp > holdTime && tuple.distance < minDistance);

                    // A qualifying ping lights the ring fully and restarts its fade timer.
                    if (isFound)
                    {
                        colorLevels[i] = 3;
                        LastInRange[i] = now;
                    }
                    else if (!LastInRange[i].HasValue)
                    {
                        colorLevels[i] = 0;
                    }
                    else
                    {
                        // Counts from the last time the ring was lit.
                        double secondsSinceFirstNoPing = (now - LastInRange[i]).Value.TotalSeconds;
                        double fade = ParentViewModel.SelectedFade;
                        double t = secondsSinceFirstNoPing;

                        // The level starts at 3 and falls as the time since the ring was last lit
                        // approaches the fade setting. With a fade of 10 seconds, 2 seconds gives
                        // 4 * 0.79 = 3.16, so 3, and 5 seconds gives 1.96, so 1. From 7.5 seconds
                        // it is 0, and Math.Max keeps it from going negative.
                        colorLevels[i] = Math.Max(0, (int)(4 * (0.99 - (t / fade))));
                    }
                }

                // Each level is assigned only when it differs, so unchanged rings raise no
                // PropertyChanged.
                if (Range1ColorLevel != colorLevels[0])
                {
                    Range1ColorLevel = colorLevels[0];
                }

                if (Range2ColorLevel != colorLevels[1])
                {
                    Range2ColorLevel = colorLevels[1];
                }

                if (Range3ColorLevel != colorLevels[2])
                {
                    Range3ColorLevel = colorLevels[2];
                }

                if (Range4ColorLevel != colorLevels[3])
                {
                    Range4ColorLevel = colorLevels[3];
                }

                if (Range5ColorLevel != colorLevels[4])
                {
                    Range5ColorLevel = colorLevels[4];
                }

                if (Range6ColorLevel != colorLevels[5])
                {
                    Range6ColorLevel = colorLevels[5];
                }

                if (Range7ColorLevel != colorLevels[6])
                {
                    Range7ColorLevel = colorLevels[6];
                }

                if (colorLevels[6] > 0)
                {
                    _wasFoundBefore = true;
                }
                
                // OutOfRangeSince follows ring 7 alone. It is cleared when ring 7 shows any level,
                // including a fading one, and stamped only on the first update at level 0, so it
                // keeps the start of the current absence.
                if (colorLevels[6] > 0 && OutOfRangeSince != null)
                {
                    OutOfRangeSince = null;
                }

                if (colorLevels[6] == 0 && OutOfRangeSince == null)
                {
                    OutOfRangeSince = DateTime.UtcNow;
                }
            }

            // This part runs outside the lock and does not touch the ping history.
            if (OutOfRangeSince != null)
            {
                if (Command != null)
                {
                    // A command that has not started yet shows Waiting, with the last sighting
                    // near the parent device if one is known, else the minutes until start.
                    if (Command.StartAt > DateTime.UtcNow)
                    {
                        Image = ImageState.Waiting;
                        if (Device?.Parent != null && Device?.LastSynchonisation != null)
                        {
                            LabelText = string.Format(Translations.Translations.LastSeenNearXYMinutesAgo,
                                Device?.Parent?.Name ?? Device?.Parent?.DeviceTypeString,
                                (int) (DateTime.UtcNow - Device.LastSynchonisation).Value.TotalMinutes);
                        }
                        else
                        {
                            // Whole seconds are divided by 60 with integer division before one is
                            // added: 125 seconds gives 2 + 1 = 3 minutes.
                            LabelText = Translations.Translations.ShouldStartInXMinutes.Format((int) (Command.StartAt - DateTime.UtcNow).TotalSeconds / 60 + 1); // "0 --> over 1 second --> round up --> 1"
                        }
                    }
                    else
                    {
                        // A started command that is not confirmed shows NotConfirmed; without a
                        // parent device or sync time the label says the command was not received.
                        if (Command.ConfirmedAt == null)
                        {
                            Image = ImageState.NotConfirmed;

                            if (Device?.Parent == null || Device?.LastSynchonisation == null)
                            {
                                LabelText = Translations.Translations.HasNotReceivedCommand;
                            }
                            else
                            {
                                LabelText = string.Format(Translations.Translations.LastSeenNearXYMinutesAgo,
                                    Device?.Parent?.Name ?? Device?.Parent?.DeviceTypeString,
                                    (int) (DateTime.UtcNow - Device.LastSynchonisation).Value.TotalMinutes);
                            }
                        }
                        else
                        {
                            // A confirmed command expires once StartAt plus Duration minutes has
                            // passed, which shows no image even though the animal is out of range.
                            if (Command.StartAt.AddMinutes(Command.Duration) < DateTime.UtcNow)
                            {
                                Image = ImageState.None;
                                LabelText = Translations.Translations.CommandHasExpired;
                            }
                            else
                            {
                                Image = ImageState.OutOfRange;
                                // When the parent or sync time is missing, LabelText keeps
                                // whatever value it had from an earlier update.
                                if (Device?.Parent != null && Device?.LastSynchonisation != null)
                                {
                                    LabelText = string.Format(Translations.Translations.LastSeenNearXYMinutesAgo,
                                        Device?.Parent?.Name ?? Device?.Parent?.DeviceTypeString,
                                        (int) (DateTime.UtcNow - Device.LastSynchonisation).Value.TotalMinutes);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a command, out of range always shows OutOfRange with the same
                    // optional last-seen text.
                    Image = ImageState.OutOfRange;
                    if (Device?.Parent != null && Device?.LastSynchonisation != null)
                    {
                        LabelText = string.Format(Translations.Translations.LastSeenNearXYMinutesAgo,
                            Device?.Parent?.Name ?? Device?.Parent?.DeviceTypeString,
                            (int) (DateTime.UtcNow - Device.LastSynchonisation).Value.TotalMinutes);
                    }
                }
            }
            else
            {
                // Once ring 7 lights again, image and label are cleared.
                Image = ImageState.None;
                LabelText = null;
            }

            if (Range1ColorLevel > 0)
            {
                // Beeps at most once every 5 seconds per view model while ring 1 is lit; the
                // service is resolved from the Splat locator on each beep.
                if (_lastbeeptime < DateTime.UtcNow.AddSeconds(-5))
                {
                    Locator.Current.GetService<IFmcBeepService>().Beep();
                    _lastbeeptime = DateTime.UtcNow;
                }

                // Logs a Found entry at most once every 5 minutes and only for a command with a
                // positive CommandId. The reload updates Found through the constructor's pipeline,
                // which holds off the next insert.
                if (Found == null || Found < DateTime.UtcNow.AddMinutes(-5))
                {
                    if (Command != null && Command.CommandId > 0)
                    {
                        Database.Connection.Insert(new FmcCommandActionLogModel()
                        {
                            Action = FmcCommandActions.Found,
                            CommandId = Command.CommandId,
                            TimeStamp = DateTime.UtcNow,
                        });
                        ReloadCommandActions();
                    }
                }
            }

            Counter = counter;
        }

        /// <summary>
        /// Name is computed, so callers use this to make bindings re-read it after Device or the
        /// parent's settings change.
        /// </summary>
        internal void InvalidateName()
        {
            // Force name change
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
        }

        /// <summary>
        /// Detaches from the cache's refresh event and stops the device lookup.
        /// </summary>
        public void Dispose()
        {
            _deviceSubscription?.Dispose();
        }
    }
}
