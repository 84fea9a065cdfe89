/*
 * Holds the physical-group filter. Each group's own selection lives in its row in the database,
 * while the "all" and "not in a group" flags go through SettingsService, and both flags default to
 * true when never set. UpdateAll writes the rows back and announces this on GroupsChanged.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Subjects;
using BradaRio.Core;
using BradaRio.Models;

namespace BradaRio.Services
{
    /// <summary>
    /// The physical-group filter of the lists: the groups' own selection is kept in their table,
    /// "all" and "not in a group" as settings.
    /// </summary>
    public class PhysicalGroupsService
    {
        private readonly SettingsService _settingsService;
        /// <summary>
        /// Emits on the thread that calls UpdateAll; changing either flag does not emit here, only
        /// SettingsService's OnSettingChanged fires.
        /// </summary>
        private readonly Subject<Unit> _groupsChanged = new Subject<Unit>();

        public PhysicalGroupsService(SettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public IObservable<Unit> GroupsChanged => _groupsChanged;

        public bool IsAllSelected
        {
            get => _settingsService.GetSetting(Constants.GroupsSettingIsAllSelected, true);
            set => _settingsService.SetSetting(Constants.GroupsSettingIsAllSelected, value);
        }

        public bool IsNotInGroupSelected
        {
            get => _settingsService.GetSetting(Constants.GroupsSettingIsNotInGroupSelected, true);
            set => _settingsService.SetSetting(Constants.GroupsSettingIsNotInGroupSelected, value);
        }

        public List<PhysicalGroupModel> GetAllPhysicalGroups()
        {
            return Database.Connection.Table<PhysicalGroupModel>().ToList();
        }

        public void UpdateAll(IEnumerable<PhysicalGroupModel> groups)
        {
            Database.Connection.UpdateAll(groups);
            _groupsChanged.OnNext(Unit.Default);
        }
    }
}
