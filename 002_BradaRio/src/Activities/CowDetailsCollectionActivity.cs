/*
 * Shows details for a set of animals loaded by id from the local database and handed to a shared
 * view model that a tab fragment displays. Each animal is first enriched with its group, device,
 * parent device, alert and transition alert. The view model is built only when none is present;
 * the action bar title follows it, and the tab fragment is added only on a fresh start. When the
 * intent asks for it, an extra row follows the current animal's device: it picks a command,
 * repaints seven colour blocks every 100 ms, refreshes the command each minute, takes pings from
 * local broadcasts and binds to the locator background service. Every subscription, the receiver
 * and the binding are released together through one composite disposable in OnDestroy.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.LocalBroadcastManager.Content;
using BradaRio.BackgroundServices;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.ViewModels;
using ReactiveUI;
using Splat;
using BradaRio.Utilities;

namespace BradaRio.Activities
{
    [Activity(Label = "CowDetailsActivity")]
    public class CowDetailsCollectionActivity : ViewModelAwareActivity<CowDetailsCollectionViewModel>
    {
        /// <summary>
        /// Intent extra keys: the id of the animal to select first, the int array of animal ids to
        /// load, and whether to add the extra row.
        /// </summary>
        public const string AnimalNumberExtra = "ANIMAL_NUMBER_EXTRA";
        public const string AnimalNumbersExtra = "ANIMAL_NUMBERS_EXTRA";
        public const string WithFindMyCowRowExtra = "WITH_FIND_MY_COW_ROW_EXTRA";
        /// <summary>
        /// Collects every subscription and cleanup action made in OnCreate and SetupFindMyCowRow.
        /// It is created before any of them and disposed in OnDestroy.
        /// </summary>
        private CompositeDisposable? _viewDisposable;
        /// <summary>
        /// Set only when the row is shown; the broadcast receiver reads it with a null check.
        /// </summary>
        private FindMyCowPingViewModel? _fmcRowViewModel;
        private bool _withFindMyCowRow;

        /// <summary>
        /// Looks up linked records in the database for one animal. Group and device are filled in
        /// only when a match is found, and a missing parent device is then looked up by
        /// ParentMacAddress. Alert and TransitionAlert are always assigned from GetValue for the
        /// animal id.
        /// </summary>
        static void EnrichAnimal(AnimalModel animal)
        {
            var db = Database.Connection;

            var group = db.Table<GroupModel>().FirstOrDefault(model => model.Id == animal.Group);
            if (group != null)
            {
                animal.CustomGroup = group;
                animal.PhysicalGroupName = group.Name;
            }
            
            var device = db.Table<DeviceModel>().FirstOrDefault(model => model.MacAddress == animal.DeviceId);
            if (device != null)
            {
                animal.Device = device;
                if (animal.Device.Parent == null)
                {
                    animal.Device.Parent = db.Table<DeviceModel>().FirstOrDefault(model =>
                        model.MacAddress == animal.Device.ParentMacAddress);
                }
            }

            // Each call builds dictionaries over the whole alert and transition tables, so the
            // work grows with table size times the number of animals enriched.
            var alerts = db.Table<AlertModel>().ToDictionaryForgiving(model => model.AnimalId);

            animal.Alert = alerts.GetValue(animal.Id);

            var transitions = db.Table<TransitionAlertModel>().ToDictionaryForgiving(model => model.AnimalId);

            animal.TransitionAlert = transitions.GetValue(animal.Id);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_cow_details);
            SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar));
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _viewDisposable = new CompositeDisposable();
            // Defaults to false, so the row is added only when the caller asks for it.
            _withFindMyCowRow = Intent.GetBooleanExtra(WithFindMyCowRowExtra, false);

            // If a view model is already present, the database is not read again and the existing
            // one is used.
            if (ViewModel == null)
            {
                // The animals keep the order of the ids they were given in; unknown ids are skipped.
                var animals = Intent.GetIntArrayExtra(AnimalNumbersExtra)
                    .Select(id => Database.Connection.Find<AnimalModel>(id))
                    .Where(model => model != null)
                    .ToList();
                animals.ForEach(EnrichAnimal);
                // Defaults to 0 when the extra is absent. Example: ids [5, 9] and animal number 9
                // select animal 9; an id that was not loaded makes FirstOrDefault pass null as the
                // selected animal.
                var animalId = Intent.GetIntExtra(AnimalNumberExtra, 0);

                ViewModel = new CowDetailsCollectionViewModel();
                ViewModel.SetAnimals(animals, animals.FirstOrDefault(model => model.Id == animalId));
            }

            // Keeps the action bar title in step with the view model's Title, including later
            // changes.
            this.WhenAnyValue(activity => activity.ViewModel.Title)
                .Subscribe(SetActionBarTitle)
                .DisposeWith(_viewDisposable);

            // On recreation the fragment manager restores the fragment it already holds, so a
            // second one is added only on a fresh start.
            if (savedInstanceState == null)
            {
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.fragmentView, new CowDetailsTabsFragment { ViewModel = ViewModel })
                    .Commit();
            }

            // Must run after the view model is set, because the row subscribes to its
            // CurrentAnimal.
            SetupFindMyCowRow();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stops the timers and subscriptions, unregisters the receiver and unbinds the service
            // if it is connected.
            _viewDisposable?.Dispose();
            _viewDisposable = null;
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The up arrow closes the activity.
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
        
        
        void SetupFindMyCowRow()
        {
            // Without the extra, none of the row, timers, receiver or service binding is set up.
            if (!_withFindMyCowRow) return;
            var fmcRowHolder = FindViewById<FrameLayout>(Resource.Id.fmc_row_holder)!;
            
            _fmcRowViewModel = new FindMyCowPingViewModel(new FindMyCowSettings(), null);
            var fmcRowView = new FindMyCowRowView(this) { Text = "FMC:" };
            // Each time the current animal changes, the row is pointed at that animal's device and
            // its command is chosen again.
            this.WhenAnyValue(activity => activity.ViewModel.CurrentAnimal)
                .Subscribe(model =>
                {
                    _fmcRowViewModel.IeeeAddress = model.DeviceId;
                    // The MAC filter runs as a database query; after ToList the time filters run
                    // in memory. A command is kept if it has not ended yet (StartAt plus Duration
                    // minutes is after now) and starts less than 8 hours from now, and the latest
                    // start wins. Example: at 12:00 UTC, a command starting 11:30 for 60 minutes
                    // ends at 12:30 and qualifies, while one starting at 21:00 does not.
                    _fmcRowViewModel.Command = Database.Connection
                        .Table<FmcCommandDatabaseModel>()
                        .Where(cmd => cmd.MacAddress == model.DeviceId)
                        .ToList()
                        .Where(cmd => cmd.StartAt.AddMinutes(cmd.Duration) > DateTime.UtcNow)
                        .Where(cmd => cmd.StartAt < DateTime.UtcNow + TimeSpan.FromHours(8))
                        .OrderByDescending(cmd => cmd.StartAt).FirstOrDefault();
                })
                .DisposeWith(_viewDisposable);

            // Mirrors the label and the seven range colours onto the row view in reverse order:
            // Range7 goes to block 1 and Range1 to block 7.
            _fmcRowViewModel.WhenAnyValue(holder => holder.LabelText)
                .Subscribe(s => fmcRowView.Text2 = s)
                .DisposeWith(_viewDisposable);
            _fmcRowViewModel.WhenAnyValue(vm => vm.Range7Color)
                .Subscribe(s => fmcRowView.Block1BackgroundColor = s)
                .DisposeWith(_viewDisposable);
            _fmcRowViewModel.WhenAnyValue(vm => vm.Range6Color)
                .Subscribe(s => fmcRowView.Block2BackgroundColor = s)
                .DisposeWith(_viewDisposable);
            _fmcRowViewModel.WhenAnyValue(vm => vm.Range5Color)
                .Subscribe(s => fmcRowView.Block3BackgroundColor = s)
                .DisposeWith(_viewDisposable);

            _fmcRowViewModel.WhenAnyValue(vm => vm.Range4Color)
                .Subscribe(s => fmcRowView.Block4BackgroundColor = s)
                .DisposeWith(_viewDisposable);
            _fmcRowViewModel.WhenAnyValue(vm => vm.Range3Color)
                .Subscribe(s => fmcRowView.Block5BackgroundColor = s)
                .DisposeWith(_viewDisposable);
            _fmcRowViewModel.WhenAnyValue(vm => vm.Range2Color)
                .Subscribe(s => fmcRowView.Block6BackgroundColor = s)
                .DisposeWith(_viewDisposable);
            _fmcRowViewModel.WhenAnyValue(vm => vm.Range1Color)
                .Subscribe(s => fmcRowView.Block7BackgroundColor = s)
                .DisposeWith(_viewDisposable);

            // Every 100 ms, on the UI thread, UpdateColors gets the tick count, which rises by one
            // on each tick.
            Observable.Interval(TimeSpan.FromMilliseconds(100)).ObserveOn(RxApp.MainThreadScheduler).TimeInterval()
                .Subscribe(interval => _fmcRowViewModel.UpdateColors(interval.Value))
                .DisposeWith(_viewDisposable);
            // Each minute the command is chosen again with the same rules, so commands that end or
            // come within 8 hours are picked up. It becomes null while no address is set.
            Observable.Interval(TimeSpan.FromMinutes(1)).ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    _fmcRowViewModel.Command = _fmcRowViewModel.IeeeAddress == null ? null : Database.Connection
                        .Table<FmcCommandDatabaseModel>()
                        .Where(cmd => cmd.MacAddress == _fmcRowViewModel.IeeeAddress)
                        .ToList()
                        .Where(cmd => cmd.StartAt.AddMinutes(cmd.Duration) > DateTime.UtcNow)
                        .Where(cmd => cmd.StartAt < DateTime.UtcNow + TimeSpan.FromHours(8))
                        .OrderByDescending(cmd => cmd.StartAt).FirstOrDefault();
                }).DisposeWith(_viewDisposable);


            fmcRowHolder.AddView(fmcRowView);
             
             // Pings reach the row through this receiver; disposing the collection unregisters it.
             var receiver = new LocalLocatorServiceBroadcastReceiver(this);
             receiver.Register();
             Disposable.Create(receiver.Unregister).DisposeWith(_viewDisposable);

             var locatorServiceConnection = new LocalLocatorServiceConnection(this);

             // Unbinds only when a valid binder was received; otherwise no unbind call is made.
             Disposable.Create(() =>
             {
                 if (locatorServiceConnection.IsConnected)
                 {
                     UnbindService(locatorServiceConnection);
                 }
             }).DisposeWith(_viewDisposable);

             var bindServiceIntent = new Intent(this, typeof(FmcLocatorBackgroundService));
             // AutoCreate starts the service if it is not already running.
             BindService(bindServiceIntent, locatorServiceConnection, Bind.AutoCreate);
        }

        void SetActionBarTitle(string title)
        {
            SupportActionBar.Title = title;
        }
        
        /// <summary>
        /// Handles the locator service's local broadcasts. Connect and disconnect are only logged,
        /// while a ping is passed on only when its MAC address equals the current animal's device
        /// id. The parameterless constructor leaves _parent null, so only the other constructor
        /// gives a receiver that can register.
        /// </summary>
        [BroadcastReceiver(Exported = false)]
        class LocalLocatorServiceBroadcastReceiver : BroadcastReceiver, IEnableLogger
        {
            readonly CowDetailsCollectionActivity _parent;

            public LocalLocatorServiceBroadcastReceiver()
            {
            }

            public LocalLocatorServiceBroadcastReceiver(CowDetailsCollectionActivity parent)
            {
                _parent = parent;
                this.Log().Debug("Constructed");
            }

            public void Register()
            {
                var filter = new IntentFilter();
                filter.AddAction(FmcLocatorBackgroundService.ConnectedAction);
                filter.AddAction(FmcLocatorBackgroundService.DisconnectedAction);
                filter.AddAction(FmcLocatorBackgroundService.FmcPingAction);
                LocalBroadcastManager.GetInstance(_parent).RegisterReceiver(this, filter);
                this.Log().Debug("Registered");
            }

            public override void OnReceive(Context? context, Intent? intent)
            {
                switch (intent!.Action)
                {
                    case FmcLocatorBackgroundService.ConnectedAction:
                        this.Log().Debug("Received connected");
                        break;
                    case FmcLocatorBackgroundService.DisconnectedAction:
                        this.Log().Debug("Received disconnected");
                        break;
                    case FmcLocatorBackgroundService.FmcPingAction:
                        var address = intent.GetStringExtra(FmcLocatorBackgroundService.MacAddressExtra);
                        // LQI and power level default to 0 when the extras are absent.
                        if (address == _parent.ViewModel.CurrentAnimal.DeviceId)
                            _parent._fmcRowViewModel?.AddPing(
                                intent.GetIntExtra(FmcLocatorBackgroundService.LqiExtra, 0),
                                intent.GetIntExtra(FmcLocatorBackgroundService.PowerTxLevelExtra, 0)
                            );
                        break;
                }
            }

            public void Unregister()
            {
                LocalBroadcastManager.GetInstance(_parent).UnregisterReceiver(this);
                this.Log().Debug("Unregistered");
            }
        }

        /// <summary>
        /// Tracks the service binding. IsConnected is true only while the received binder is an
        /// FmcLocatorBackgroundServiceBinder; the activity reads only IsConnected.
        /// </summary>
        class LocalLocatorServiceConnection : Java.Lang.Object, IServiceConnection
        {
            public delegate void ServiceConnectedHandler(LocalLocatorServiceConnection sender, EventArgs e);

            public delegate void ServiceDisconnectedHandler(LocalLocatorServiceConnection sender,
                FmcLocatorBackgroundService service, EventArgs e);

            public CowDetailsCollectionActivity? ConnectedActivity;

            public LocalLocatorServiceConnection(CowDetailsCollectionActivity activity)
            {
                IsConnected = false;
                Binder = null;
                ConnectedActivity = activity;
            }

            public bool IsConnected { get; private set; }

            public FmcLocatorBackgroundServiceBinder? Binder { get; private set; }

            public event ServiceConnectedHandler? ServiceConnected;
            public event ServiceDisconnectedHandler? ServiceDisconnected;

            public void OnServiceConnected(ComponentName? name, IBinder? service)
            {
                // A binder of another type gives null, which leaves IsConnected false and raises
                // no event.
                Binder = service as FmcLocatorBackgroundServiceBinder;
                IsConnected = this.Binder != null;
                if (IsConnected)
                {
                    ServiceConnected?.Invoke(this, EventArgs.Empty);
                }
            }

            public void OnServiceDisconnected(ComponentName? name)
            {
                // The disconnected event fires only when a handler is attached and the binder
                // holds a service; the state is cleared in either case.
                if (ServiceDisconnected != null && Binder is { Service: { } })
                {
                    ServiceDisconnected?.Invoke(this, Binder!.Service, EventArgs.Empty);
                }
                IsConnected = false;
                Binder = null;
            }
        }
    }
}
