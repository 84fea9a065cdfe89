/*
 * Extension methods that turn the paged backend endpoints into complete lists by requesting pages
 * of up to 5000 items in turn and concatenating them. Every paged loop starts at page 1 and stops
 * on an empty page. It also stops when a page holds fewer items than the page size the server
 * reports. The modified-since variants format the timestamp with the server date-time format in
 * the invariant culture before sending it. The non-paged helpers unwrap or flatten a single
 * response.
 */
using BradaRio.Models;
using BradaRio.Translations;
using Splat;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace BradaRio.Services
{
    /// <summary>
    /// Marks the log strings in this class as not meant for translation.
    /// </summary>
    [Localizable(false)]
    public static class BradaRioServiceExtension
    {
        /// <summary>
        /// Requested page size; the loops compare against the server-reported PageSize, not this
        /// value, when deciding whether more pages remain.
        /// </summary>
        private const int _batchSize = 5000;

        /// <summary>
        /// Worked example: with 12000 animals the pages hold 5000, 5000 and 2000, and the loop
        /// stops after the short third page. With exactly 10000, two full pages are followed by an
        /// empty third page that triggers the break.
        /// </summary>
        public static async Task<List<AnimalModel>> GetAllAnimals(this IIBradaRioService service)
        {
            LogHost.Default.Info("Retrieving all animals");

            var animals = new List<AnimalModel>();
            var currentPage = 1;
            AnimalPageModel page;
            do
            {
                // Post-increment sends page 1 on the first pass and advances the counter for the
                // next iteration.
                page = await service.GetAnimalPage(currentPage++, _batchSize).ConfigureAwait(false);
                // An empty page ends the loop before its PageSize is consulted, which covers
                // totals that are an exact multiple of the page size.
                if (page.Animals.Count == 0) break;
                animals.AddRange(page.Animals);
                LogHost.Default.Info($"Retrieving all animals - {animals.Count}/{page.Total}");
            } while (page.Animals.Count >= page.PageSize);

            LogHost.Default.Info($"Retrieving all animals - done");
            return animals;
        }

        public static async Task<List<AnimalModel>> GetModifiedAnimals(this IIBradaRioService service, DateTime modifiedSince)
        {
            LogHost.Default.Info("Retrieving all animals");

            var animals = new List<AnimalModel>();
            var currentPage = 1;
            AnimalPageModel page;
            do
            {
                // The timestamp is sent as a string, formatted with invariant culture so the
                // device locale cannot change digits or separators.
                page = await service.GetModifiedAnimalPage(currentPage++, _batchSize, modifiedSince.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture)).ConfigureAwait(false);
                if (page.Animals.Count == 0) break;
                animals.AddRange(page.Animals);
                LogHost.Default.Info($"Retrieving all animals - {animals.Count}/{page.Total}");
            } while (page.Animals.Count >= page.PageSize);

            LogHost.Default.Info($"Retrieving all animals - done");
            return animals;
        }

        /// <summary>
        /// Same termination rules as the animal loops, written as while(true) with the page counter
        /// advanced only after a full page.
        /// </summary>
        public static async Task<List<AlertModel>> GetAllAlerts(this IIBradaRioService service)
        {
            var alerts = new List<AlertModel>();
            var currentPage = 1;
            while (true)
            {
                var page = await service.GetAlertPage(currentPage, _batchSize).ConfigureAwait(false);
                if (page.Alerts.Count == 0) break;
                alerts.AddRange(page.Alerts);
                LogHost.Default.Info($"Retrieving all alerts - {alerts.Count}/{page.Total}");
                // A short page is the last one, so no extra empty request is made.
                if (page.Alerts.Count < page.PageSize) break;
                currentPage++;
            }
            return alerts;
        }

        public static async Task<List<TransitionAlertModel>> GetAllTransitionAlerts(this IIBradaRioService service)
        {
            var transitionAlerts = new List<TransitionAlertModel>();
            var currentPage = 1;
            while (true)
            {
                var page = await service.GetTransitionAlertPage(currentPage, _batchSize).ConfigureAwait(false);
                if (page.TransitionAlerts.Count == 0) break;
                transitionAlerts.AddRange(page.TransitionAlerts);
                LogHost.Default.Info($"Retrieving all transition-alerts - {transitionAlerts.Count}/{page.Total}");
                if (page.TransitionAlerts.Count < page.PageSize) break;
                currentPage++;
            }
            return transitionAlerts;
        }

        public static async Task<List<GroupAlertModel>> GetAllGroupAlerts(this IIBradaRioService service)
        {
            var groupAlerts = new List<GroupAlertModel>();
            var currentPage = 1;
            while (true)
            {
                var page = await service.GetGroupAlertPage(currentPage, _batchSize).ConfigureAwait(false);
                if (page.GroupAlerts.Count == 0) break;
                groupAlerts.AddRange(page.GroupAlerts);
                LogHost.Default.Info($"Retrieving all group-alerts - {groupAlerts.Count}/{page.Total}");
                if (page.GroupAlerts.Count < page.PageSize) break;
                currentPage++;
            }
            return groupAlerts;
        }

        public static async Task<List<ActionAlertModel>> GetAllActionAlerts(this IIBradaRioService service)
        {
            var actionAlerts = new List<ActionAlertModel>();
            var currentPage = 1;
            while (true)
            {
                var page = await service.GetActionAlertPage(currentPage, _batchSize).ConfigureAwait(false);
                if (page.ActionAlerts.Count == 0) break;
                actionAlerts.AddRange(page.ActionAlerts);
                LogHost.Default.Info($"Retrieving all action-alerts - {actionAlerts.Count}/{page.Total}");
                if (page.ActionAlerts.Count < page.PageSize) break;
                currentPage++;
            }
            return actionAlerts;
        }

        /// <summary>
        /// Device pages nest their items, total and page size inside DevicesDto, so every check
        /// goes through that object.
        /// </summary>
        public static async Task<List<DeviceModel>> GetCompleteSystemStatus(this IIBradaRioService service)
        {
            var devices = new List<DeviceModel>();
            var currentPage = 1;
            DevicePageModel page;
            do
            {
                page = await service.GetSystemStatusPage(currentPage++, _batchSize).ConfigureAwait(false);
                // An empty device list ends paging immediately, before anything is added or
                // logged.
                if (page.DevicesDto.Devices.Count == 0) break;
                devices.AddRange(page.DevicesDto.Devices);
                LogHost.Default.Info($"Retrieving all devices - {devices.Count}/{page.DevicesDto.Total}");
            } while (page.DevicesDto.Devices.Count >= page.DevicesDto.PageSize);
            return devices;
        }

        public static async Task<List<DeviceModel>> GetModifiedSystemStatus(this IIBradaRioService service, DateTime modifiedSinctUtc)
        {
            var devices = new List<DeviceModel>();
            var currentPage = 1;
            DevicePageModel page;
            do
            {
                // Same flow as GetCompleteSystemStatus, with the cutoff converted to the server
                // date-time string on every page request.
                page = await service.GetModifiedSystemStatusPage(currentPage++, _batchSize, modifiedSinctUtc.ToString(Translations.Translations.DateTimeFormat_ServerDateTime, CultureInfo.InvariantCulture)).ConfigureAwait(false);
                if (page.DevicesDto.Devices.Count == 0) break;
                devices.AddRange(page.DevicesDto.Devices);
                LogHost.Default.Info($"Retrieving all devices - {devices.Count}/{page.DevicesDto.Total}");
            } while (page.DevicesDto.Devices.Count >= page.DevicesDto.PageSize);
            return devices;
        }

        public static async Task<List<GroupModel>> GetAllGroups(this IIBradaRioService service)
        {
            // The group endpoint is not paged, so its list is returned as is.
            var listModel = await service.GetGroups().ConfigureAwait(false);
            return listModel;
        }

        public static async Task<List<PhysicalGroupModel>> GetAllPhysicalGroups(this IIBradaRioService service)
        {
            var listModel = await service.GetPhysicalGroups().ConfigureAwait(false);
            // Only the Groups list of the response is kept; any other fields are dropped.
            return listModel.Groups;
        }

        public static async Task<List<Setting>> GetAllSettings(this IIBradaRioService service)
        {
            var settingsModel = await service.GetSettings().ConfigureAwait(false);
            // Flattens categories into one list, copying each category's name onto each of its
            // settings; a category with no settings contributes nothing.
            return settingsModel.Categories.SelectMany(
                category => category.Settings,
                (category, setting) => new Setting
                {
                    Category = category.Name,
                    Type = setting.Type,
                    Value = setting.Value,
                    StringValue = setting.StringValue
                })
                .ToList();
        }
    }
}
