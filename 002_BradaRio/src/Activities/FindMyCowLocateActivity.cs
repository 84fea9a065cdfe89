using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.LocalBroadcastManager.Content;
using BradaRio.BackgroundServices;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using Evvazo.Serial.Portable.Coordinator.Messages;
using ReactiveUI;
using Fragment = AndroidX.Fragment.App.Fragment;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace BradaRio.Activities
{
    using Translations = BradaRio.Translations.Translations;

    /// <summary>
    /// Hosts the locate list, the done list and the locator settings. It binds the locator service,
    /// passes its pings on to the view model and keeps the locator's versions for the settings.
    /// </summary>
    [Activity]
    public class FindMyCowLocateActivity : ViewModelAwareActivity<FindMyCowLocateViewModel>, IReplacesFragment, IServiceConnection
    {
        private const int MenuConnect = 1;
        private const int MenuNewCommands = 2;
        private const int MenuSort = 3;
        private const int MenuFilter = 4;
        private const int MenuDone = 5;
        private const int MenuSettings = 6;
        private const int SortIntervalItems = 100;

        private CompositeDisposable _disposables;
        private IDisposable _reloadBinding;
        private FmcLocatorBackgroundService _service;
        private GetDeviceInformationV2Response _versionInfo;
        private Toolbar Toolbar { get; set; }
        public IMenuItem ReloadMenuItem { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_fragment_host);

            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(Toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            ViewModel ??= new FindMyCowLocateViewModel();

            if (savedInstanceState == null)
            {
                SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.fragmentView, new FmcLocateListFragment { ViewModel = ViewModel })
                    .Commit();
            }

            var receiver = new LocatorBroadcastReceiver(this);
            var filter = new IntentFilter();
            filter.AddAction(FmcLocatorBackgroundService.FmcPingAction);
            filter.AddAction(FmcLocatorBackgroundService.ConnectedAction);
            filter.AddAction(FmcLocatorBackgroundService.DisconnectedAction);
            filter.AddAction(FmcLocatorBackgroundService.FirmwareUpdateStarted);
            filter.AddAction(FmcLocatorBackgroundService.FirmwareUpdateProgress);
            filter.AddAction(FmcLocatorBackgroundService.FirmwareUpdateEnded);
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(receiver, filter);

            _disposables = new CompositeDisposable
            {
                Disposable.Create(() => LocalBroadcastManager.GetInstance(this).UnregisterReceiver(receiver)),

                // The menu offers to connect a locator only while none is connected.
                this.WhenAnyValue(x => x.ViewModel.IsConnected).Subscribe(_ => InvalidateOptionsMenu()),

                // While the locator's firmware is updated the title shows how far it is.
                this.WhenAnyValue(x => x.ViewModel.FirmwareIsUpgrading, x => x.ViewModel.FirmwareProgress)
                    .Subscribe(tuple => SupportActionBar.Title = tuple.Item1
                        ? $"{Translations.FindMyCow} {tuple.Item2}%"
                        : Translations.FindMyCow),

                this.WhenAnyValue(x => x.ViewModel.NoSyncingWarning)
                    .Where(warning => warning)
                    .Subscribe(_ => Toast.MakeText(this, Translations.Message_CouldNotLoadNewData, ToastLength.Long).Show()),
            };

            // AutoCreate starts the locator service for as long as this screen is bound to it.
            BindService(new Intent(this, typeof(FmcLocatorBackgroundService)), this, Bind.AutoCreate);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Activating the view model reloads the commands, e.g. after new ones were sent.
            ViewModel.Activator.Activate();
            // Back in the foreground: the service may have dropped its locator meanwhile;
            // Reconnect does nothing while connected. A service bound just now connects by itself.
            _service?.Reconnect();
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.Activator.Deactivate();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnbindService(this);
            _reloadBinding?.Dispose();
            _disposables?.Dispose();
            _disposables = null;
            // The view model outlives a recreated activity; it ends only with the screen.
            if (IsFinishing)
            {
                ViewModel.Dispose();
            }
        }

        /// <summary>
        /// The versions of the connected locator, or null while none has answered.
        /// </summary>
        public GetDeviceInformationV2Response GetVersionInfo()
        {
            return _versionInfo;
        }

        public void ReplaceFragment(Fragment newFragment)
        {
            // On the back stack, so Back returns to the screen shown before.
            SupportFragmentManager.BeginTransaction()
                .AddToBackStack(null)
                .Replace(Resource.Id.fragmentView, newFragment)
                .Commit();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (!ViewModel.IsConnected)
            {
                menu.Add(0, MenuConnect, 0, Translations.ConnectLocator);
            }

            menu.Add(0, MenuNewCommands, 0, Translations.SelectCowsToAdd);
            menu.Add(0, MenuSort, 0, Translations.SortBy);
            menu.Add(0, MenuFilter, 0, $"{Translations.Reasons} / {Translations.Groups}");
            menu.Add(0, MenuDone, 0, Translations.Done);
            menu.Add(0, MenuSettings, 0, Translations.Settings);

            // The reload item is bound to the command, so it is disabled while a reload runs.
            _reloadBinding?.Dispose();
            ReloadMenuItem = menu.Add(Translations.Reload);
            _reloadBinding = this.BindCommand(ViewModel, vm => vm.ReloadCommandsCommand, v => v.ReloadMenuItem);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    return true;
                case MenuConnect:
                    // The connect screen asks for the USB permission and then opens this screen
                    // again with the locator.
                    StartActivity(new Intent(this, typeof(FindMyCowActivity)));
                    Finish();
                    return true;
                case MenuNewCommands:
                    StartActivity(new Intent(this, typeof(FindMyCowNewCommandsActivity)));
                    return true;
                case MenuSort:
                    ShowSortMenu();
                    return true;
                case MenuFilter:
                    new AlertDialog.Builder(this)
                        .SetView(new FindMyCowFilterPopupView(this, ViewModel))
                        .SetNegativeButton(Translations.Ok, (sender, args) => { })
                        .Create()
                        .Show();
                    return true;
                case MenuDone:
                    ReplaceFragment(new FmcDoneListFragment { ViewModel = ViewModel });
                    return true;
                case MenuSettings:
                    ReplaceFragment(new FmcSettingFragment { ViewModel = ViewModel });
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Offers the orders and the intervals of automatic sorting; any choice also sorts at once,
        /// which is how the list is sorted when the interval is manual.
        /// </summary>
        private void ShowSortMenu()
        {
            var popup = new PopupMenu(this, Toolbar, GravityFlags.Right);
            popup.Menu.Add(0, (int)FindMyCowOrderTypes.AnimalNr, 0, Translations.Label_AnimalNumber);
            popup.Menu.Add(0, (int)FindMyCowOrderTypes.AnimalGroup, 0, Translations.Group);
            popup.Menu.Add(0, (int)FindMyCowOrderTypes.Distance, 0, nameof(FindMyCowOrderTypes.Distance));
            for (int i = 0; i < FindMyCowSettings.SortIntervals.Count; i++)
            {
                popup.Menu.Add(0, SortIntervalItems + i, 0, FindMyCowSettings.SortIntervals[i].Name);
            }

            popup.MenuItemClick += (sender, args) =>
            {
                if (args.Item.ItemId >= SortIntervalItems)
                    ViewModel.Settings.SelectedSortInterval = FindMyCowSettings.SortIntervals[args.Item.ItemId - SortIntervalItems];
                else
                    ViewModel.Settings.OrderType = (FindMyCowOrderTypes)args.Item.ItemId;
                ViewModel.ManualSort();
            };
            popup.Show();
        }

        /// <summary>
        /// Asks the locator for its versions; without a connected locator the answer is null.
        /// </summary>
        private void LoadVersionInfo()
        {
            _service?.GetDeviceInfoAsync().ContinueWith(task => _versionInfo = task.Result, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            _service = (service as FmcLocatorBackgroundServiceBinder)?.Service;
            LoadVersionInfo();
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            _service = null;
        }

        private class LocatorBroadcastReceiver : BroadcastReceiver
        {
            private readonly FindMyCowLocateActivity _parent;

            public LocatorBroadcastReceiver(FindMyCowLocateActivity parent)
            {
                _parent = parent;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                var viewModel = _parent.ViewModel;
                switch (intent.Action)
                {
                    case FmcLocatorBackgroundService.FmcPingAction:
                        viewModel.AddPing(intent.GetStringExtra(FmcLocatorBackgroundService.MacAddressExtra),
                            intent.GetIntExtra(FmcLocatorBackgroundService.LqiExtra, 0),
                            intent.GetIntExtra(FmcLocatorBackgroundService.PowerTxLevelExtra, 0));
                        break;
                    case FmcLocatorBackgroundService.ConnectedAction:
                        viewModel.IsConnected = true;
                        _parent.LoadVersionInfo();
                        break;
                    case FmcLocatorBackgroundService.DisconnectedAction:
                        viewModel.IsConnected = false;
                        break;
                    case FmcLocatorBackgroundService.FirmwareUpdateStarted:
                        viewModel.FirmwareProgress = 0;
                        viewModel.FirmwareIsUpgrading = true;
                        break;
                    case FmcLocatorBackgroundService.FirmwareUpdateProgress:
                        viewModel.FirmwareProgress = (int)(intent.GetDoubleExtra(FmcLocatorBackgroundService.ProgressExtra, 0) * 100);
                        break;
                    case FmcLocatorBackgroundService.FirmwareUpdateEnded:
                        viewModel.FirmwareIsUpgrading = false;
                        break;
                }
            }
        }
    }
}
