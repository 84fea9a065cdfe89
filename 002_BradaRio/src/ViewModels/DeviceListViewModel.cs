/*
 * Builds the device list shown on screen from the local database and keeps it up to date.
 * GenerateReferenceDeviceList loads the devices and links each one to its parent, its animal and
 * that animal's alert. DeviceDatabaseFetchCommand filters and sorts that reference list, writes
 * the result into a SourceList, and updates the title count. The SourceList is bound to a
 * read-only collection on the main thread. A refetch is triggered by search-term changes and by
 * the sync service's RecentlyUpdated signal, throttled by 300 ms. ForceReload runs an incremental
 * sync.
 */
using BradaRio.Enums;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using BradaRio.Views;
using DynamicData;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class DeviceListViewModel : ReactiveObject
    {

        /// <summary>
        /// Mutable side of the list, changed only inside DeviceDatabaseFetchCommand through Edit;
        /// the UI sees it through _devicesList.
        /// </summary>
        private readonly SourceList<DeviceModel> _devicesListSourceList;

        private readonly ReadOnlyObservableCollection<DeviceModel> _devicesList;

        /// <summary>
        /// Search term used by the last fetch, compared with the current one so that a longer term
        /// can filter the list already shown.
        /// </summary>
        private string _prevSearchTerm;

        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public string Icon { get; set; }

        public ReadOnlyObservableCollection<DeviceModel> DevicesList => _devicesList;

        public ReactiveCommand<Unit, Unit> DeviceDatabaseFetchCommand { get; private set; }

        [Reactive]
        public bool IsRefreshing { get; set; } = false;

        [Reactive]
        public string SearchTerm { get; set; }

        public ICollection<DeviceModel> ReferenceDeviceList { get; private set; }

        public ReactiveCommand<Unit, Unit> ForceReload { get; private set; }

        public DeviceListViewModel(DeviceModel parentDevice = null, ICollection<DeviceModel> referenceDeviceList = null)
        {
            Title = Translations.Translations.Devices;
            Icon = "List.png";

            // A reference list passed by the caller is used as is; otherwise it is built from the
            // database.
            this.ReferenceDeviceList = referenceDeviceList ?? GenerateReferenceDeviceList();

            this._devicesListSourceList = new();

            // Bind with a threshold of 25 makes DynamicData apply any change set larger than 25
            // items as a single reset of the bound collection.
            this._devicesListSourceList.Connect()
                                .ObserveOn(RxApp.MainThreadScheduler)
                                .Bind(out _devicesList, 25)
                                .DisposeMany()
                                .Subscribe();

            this.DeviceDatabaseFetchCommand = ReactiveCommand.Create(() =>
            {
                // Reloaded on every run so new database contents are picked up, unless the caller
                // supplied a fixed list.
                this.ReferenceDeviceList = referenceDeviceList ?? GenerateReferenceDeviceList();

                ICollection<DeviceModel> relevantDevices;

                // A term that only extends the previous one narrows the current result; for
                // example "ab" then "abc" searches the shown DevicesList. Clearing or changing the
                // term goes back to the full reference list.
                if (!string.IsNullOrWhiteSpace(this._prevSearchTerm)
                    && this.SearchTerm != this._prevSearchTerm
                    && this.SearchTerm?.StartsWith(this._prevSearchTerm) == true)
                {
                    relevantDevices = this.DevicesList;
                }
                else
                {
                    relevantDevices = this.ReferenceDeviceList;
                }

                this._prevSearchTerm = this.SearchTerm;

                List<DeviceModel> devices;

                if (parentDevice != null)
                {
                    // With a parent device, only its SensOor children are listed, ordered by last
                    // synchronisation, earliest first.
                    devices = relevantDevices.Where(deviceModel => deviceModel.Type == DeviceType.SensOor
                                                             && deviceModel.ParentMacAddress == parentDevice.MacAddress)
                                             .OrderBy(deviceModel => deviceModel.LastSynchonisation)
                                             .ToList();
                }
                else if (string.IsNullOrWhiteSpace(this.SearchTerm))
                {
                    // Without a search term, every device other than a SensOor is shown. A SensOor
                    // appears only if it never synchronised or last did so more than 24 hours ago,
                    // so one synced 25 hours ago is listed and one synced 2 hours ago is not.
                    devices = relevantDevices.Where(x => x.Type != DeviceType.SensOor || (x.Type == DeviceType.SensOor && (!x.LastSynchonisation.HasValue || DateTime.UtcNow - x.LastSynchonisation > TimeSpan.FromHours(24))))
                                             .OrderByDescending(x => x.Type)
                                             .ThenBy(deviceModel => deviceModel.LastSynchonisation)
                                             .ToList();
                }
                else
                {
                    // With a search term, nothing is excluded here, because the term filter below
                    // does the narrowing.
                    devices = relevantDevices.OrderByDescending(x => x.Type)
                                             .ThenBy(deviceModel => deviceModel.LastSynchonisation)
                                             .ToList();
                }

                if (!string.IsNullOrWhiteSpace(this.SearchTerm))
                {
                    // Case-insensitive substring match on MAC address or calculated name; a null
                    // field never matches.
                    devices = devices.Where(model => model.MacAddress?.Contains(this.SearchTerm, StringComparison.InvariantCultureIgnoreCase) == true
                                                  || model.CalculatedName?.Contains(this.SearchTerm, StringComparison.InvariantCultureIgnoreCase) == true)
                                     .ToList();
                }

                // Clear and AddRange inside one Edit reach subscribers as a single change set.
                this._devicesListSourceList.Edit(innerList =>
                {
                    innerList.Clear();
                    innerList.AddRange(devices);
                });

                this.Title = string.Format("{0} ({1})", Translations.Translations.Devices, this._devicesListSourceList.Count);
            }, outputScheduler: RxApp.MainThreadScheduler);

            // Subscribing to ThrownExceptions keeps ReactiveUI from passing a failure to its
            // default exception handler; the failure is only logged.
            this.DeviceDatabaseFetchCommand.ThrownExceptions.Subscribe(ex =>
            {
                this.Log().Warn(ex, "Exception during DeviceDatabaseFetchCommand");
            });

            var webserviceCall = Locator.Current.GetService<PeriodicWebserviceCall>();

            // Runs the sync only when it can execute; any failure goes to ApiExceptionHandler.
            // IsRefreshing is reset in every case so a refresh indicator stops.
            this.ForceReload = ReactiveCommand.CreateFromTask(async x =>
            {
                try
                {
                    if (await webserviceCall.IncrementalSyncCommand.CanExecute.FirstAsync())
                    {
                        await webserviceCall.IncrementalSyncCommand.Execute();
                    }
                }
                catch (Exception ex)
                {
                    ApiExceptionHandler.HandleException(ex);
                }
                finally
                {
                    this.IsRefreshing = false;
                }
            });

            // Search and sync signals are merged and throttled. The command's IsExecuting is read
            // for each one, and Concat keeps those checks in order. A signal arriving while a
            // fetch is already running is dropped rather than queued.
            this.WhenAnyValue(model => model.SearchTerm).Select(value => true)
                .Merge(webserviceCall.RecentlyUpdated.Select(arg => true))
                .Throttle(TimeSpan.FromMilliseconds(300))
                .Select(b => Observable.FromAsync(async () => await this.DeviceDatabaseFetchCommand.IsExecuting.FirstAsync()))
                .Concat()
                .Where(isExecuting => !isExecuting)
                .Select(model => Unit.Default)
                .InvokeCommand(this.DeviceDatabaseFetchCommand);

            // Initial load; the empty handlers keep an error from propagating out of the
            // constructor.
            this.DeviceDatabaseFetchCommand.Execute().Subscribe(_ => { }, _ => { });

            // A second, separate subscription to RecentlyUpdated that also runs the fetch on the
            // main thread, alongside the merged pipeline above.
            webserviceCall.RecentlyUpdated.Throttle(TimeSpan.FromMilliseconds(300)).Subscribe(x => Device.BeginInvokeOnMainThread(() => this.DeviceDatabaseFetchCommand.Execute().Subscribe(_ => { }, _ => { })));
        }

        /// <summary>
        /// Devices are keyed by MAC address, animals that have a device by DeviceId, and alerts by
        /// AnimalId. The returned collection holds the linked device objects.
        /// </summary>
        private ICollection<DeviceModel> GenerateReferenceDeviceList()
        {
            var allDevices = Database.Connection.Table<DeviceModel>().OrderBy(model => model.MacAddress).ToDictionaryForgiving(model => model.MacAddress);

            var allAnimals = Database.Connection.Table<AnimalModel>().Where(model => model.DeviceId != null).OrderBy(model => model.DeviceId).ToDictionaryForgiving(model => model.DeviceId);

            var allAlerts = Database.Connection.Table<AlertModel>().ToDictionaryForgiving(model => model.AnimalId);

            foreach (var deviceModel in allDevices.Values)
            {
                // Status images are computed for child devices once their parent is attached, and
                // for PC devices.
                if (!string.IsNullOrWhiteSpace(deviceModel.ParentMacAddress))
                {
                    deviceModel.Parent = allDevices.GetValue(deviceModel.ParentMacAddress);

                    DeviceModel.SetStatusImage(deviceModel);
                }

                if (deviceModel.Type == DeviceType.PC)
                {
                    DeviceModel.SetStatusImage(deviceModel);
                }
            }

            foreach (var animalModel in allAnimals.Values)
            {
                // The alert is looked up by the animal's Id.
                animalModel.Alert = allAlerts.GetValue(animalModel.Id);

                if (!string.IsNullOrWhiteSpace(animalModel.DeviceId))
                {
                    var device = allDevices.GetValue(animalModel.DeviceId);

                    // Links are made only when a device with that MAC address was loaded, and they
                    // are set in both directions.
                    if (device is not null)
                    {
                        animalModel.Device = device;
                        device.Animal = animalModel;
                    }
                }

            }

            return allDevices.Values;
        }
    }
}
