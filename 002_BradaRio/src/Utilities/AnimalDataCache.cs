using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using BradaRio.Models;

namespace BradaRio.Utilities
{
    /// <summary>
    /// The devices of the database by MAC address, each with its linked animal and parent, read in one go so
    /// lookups during a Find My Cow session need no queries.
    /// </summary>
    public class AnimalDataCache
    {
        private Dictionary<string, DeviceModel> _devices = new Dictionary<string, DeviceModel>();

        public event EventHandler OnRefreshed;

        public AnimalDataCache()
        {
            Refresh();
        }

        public void Refresh()
        {
            var groups = Database.Connection.Table<PhysicalGroupModel>().ToDictionaryForgiving(model => model.Id);
            var animals = Database.Connection.Table<AnimalModel>().Where(model => model.DeviceId != null).ToDictionaryForgiving(model => model.DeviceId);
            var devices = Database.Connection.Table<DeviceModel>().ToDictionaryForgiving(model => model.MacAddress);

            foreach (var device in devices.Values)
            {
                device.Animal = animals.GetValue(device.MacAddress);
                device.Parent = devices.GetValue(device.ParentMacAddress);
                if (device.Animal?.Group != null)
                {
                    device.Animal.PhysicalGroupName = groups.GetValue(device.Animal.Group.Value)?.Name;
                }
            }

            _devices = devices;
            OnRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public DeviceModel GetDeviceByMacAddress(string macAddress)
        {
            return _devices.GetValue(macAddress);
        }
    }

    /// <summary>
    /// An AnimalDataCache that reloads itself at the given interval until disposed.
    /// </summary>
    public class AutoRefreshAnimalDataCache : AnimalDataCache, IDisposable
    {
        private readonly IDisposable _timer;

        public AutoRefreshAnimalDataCache(TimeSpan interval)
        {
            _timer = Observable.Interval(interval).Subscribe(_ => Refresh());
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
