/*
 * Describes a device from server JSON, stored in the SQLite table devices keyed by MAC address,
 * together with the paged wrappers the device list arrives in. Parent, Children and Animal are
 * in-memory links set elsewhere. The display members marked Ignore derive names, images and parent
 * text from these links and from the device type. StatusImage is a plain settable property that
 * stays unset until the static SetStatusImage is called on the device.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;
using Xamarin.Forms;
using BradaRio.Enums;
using ReactiveUI;
using SQLite;
using BradaRio.Translations;
using BradaRio.Utilities;

namespace BradaRio.Models
{
    [Localizable(false)]
    [Table("devices")]
    public class DeviceModel : ReactiveObject
    {
        /// <summary>
        /// Backing list, created on the first read of Children.
        /// </summary>
        private List<DeviceModel> _children;

        [PrimaryKey]
        [JsonProperty("macAddress")]
        public string MacAddress { get; set; }

        [JsonProperty("type")]
        public DeviceType Type { get; set; }

        [JsonProperty("softwareVersion")]
        public string SoftwareVersion { get; set; }

        [JsonProperty("lastSynchonisation")]
        public DateTime? LastSynchonisation { get; set; }

        [JsonProperty("parentMacAddress")]
        public string ParentMacAddress { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("status")]
        public DeviceStatus Status { get; set; }

        [JsonProperty("dateModified")]
        public DateTime? DateModified { get; set; }

        [Ignore]
        public AnimalModel Animal { get; set; }

        [Ignore]
        public DeviceModel Parent { get; set; }
        
        [Ignore]
        public List<DeviceModel> Children
        {
            // Never returns null, and later reads return the same list, so items added to it are
            // kept.
            get { return _children ?? (_children = new List<DeviceModel>()); }
        }

        [Ignore]
        public string DeviceTypeString => Type.GetDescription();

        [Ignore]
        public string CalculatedName
        {
            get
            {
                // Only SensOor devices are named after their animal; every other type shows its
                // stored Name.
                if (Type != DeviceType.SensOor)
                    return Name;

                if (Animal == null)
                    return Translations.Translations.NotLinked;

                // A linked animal without an AnimalNr shows the label followed by nothing.
                return $"{Translations.Translations.Label_AnimalNumber}: {Animal.AnimalNr}";
            }
        }

        [Ignore]
        public string ParentName
        {
            get
            {
                if (Parent == null)
                    return string.Empty;

                // Falls back to the parent's MAC address when the parent's name is null, empty or
                // whitespace.
                return Translations.Translations.Parent + ": " +
                       (!string.IsNullOrWhiteSpace(Parent.Name) ? Parent.Name : Parent.MacAddress);
            }
        }

        [Ignore]
        public string DeviceImage
        {
            get
            {
                switch (Type)
                {
                    case DeviceType.SensOor:
                        return "sensor.png";
                    case DeviceType.Coordinator:
                        return "Coordinator.png";
                    case DeviceType.PC:
                        return "PC.png";
                    case DeviceType.Router:
                        return "router.png";
                    default:
                        return "";
                }
            }
        }

        [JsonProperty("hasFailure")]
        public bool? HasFailure { get; set; }

        [Ignore]
        public string HasFailureImage
        {
            get
            {
                // Both null and false mean no failure icon.
                if (HasFailure == null || HasFailure == false)
                    return "";
                else
                    return "icon_failure.png";
            }
        }

        [JsonProperty("syncStatus")]
        public SensorSyncStatus SyncStatus { get; set; }

        [Ignore]
        public string StatusImage { get; set; }

        /// <summary>
        /// Sets StatusImage from the sync status for sensors and from the age of the last
        /// synchronisation for every other type.
        /// </summary>
        public static void SetStatusImage(DeviceModel d)
        {
            if (d.Type == DeviceType.SensOor)
            {
                switch (d.SyncStatus)
                {
                    case SensorSyncStatus.Ok:
                        d.StatusImage = "icon_greencheckmark.png";
                        break;
                    case SensorSyncStatus.Latency:
                        d.StatusImage = "icon_latency.png";
                        break;
                    case SensorSyncStatus.NoCommunication:
                        d.StatusImage = "icon_greycross.png";
                        break;
                    // None and any unlisted status both leave an empty image name.
                    case SensorSyncStatus.None:
                    default:
                        d.StatusImage = "";
                        break;
                }
            }
            else
            {
                // A device that has never synchronised is shown with the red cross.
                if (d.LastSynchonisation == null)
                {
                    d.StatusImage = "icon_redcross.png";
                }
                else
                {
                    // Measures the gap from DateTime.UtcNow; more than one hour gives the red
                    // cross. E.g. 90 minutes is 1.5 hours and shows red, while exactly one hour or
                    // a sync time in the future stays green.
                    var timeSpanSinceLastCommunication = DateTime.UtcNow - d.LastSynchonisation;
                    d.StatusImage =
                        timeSpanSinceLastCommunication?.TotalHours > 1
                            ? "icon_redcross.png"
                            : "icon_greencheckmark.png";
                }
            }
        }
    }

    /// <summary>
    /// Holds one page of devices with the total count, page number and page size reported by the
    /// server.
    /// </summary>
    [Localizable(false)]
    public class DeviceDtoModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("pageSize")]
        public int PageSize { get; set; }
        
        [JsonProperty("devices")]
        public List<DeviceModel> Devices { get; set; }
    }

    /// <summary>
    /// Top-level device page response: last communication, cow data date and source, and the page
    /// of devices.
    /// </summary>
    [Localizable(false)]
    public class DevicePageModel
    {
        [JsonProperty("lastCommunication")]
        public DateTime? LastCommunication { get; set; }

        [JsonProperty("cowDataDate")]
        public DateTime? CowDataDate { get; set; }

        [JsonProperty("cowDataSource")]
        public string CowDataSource { get; set; }

        [JsonProperty("devicesDto")]
        public DeviceDtoModel DevicesDto { get; set; }
    }
}
