/*
 * Backs a push-notification settings screen: it turns a stored NotificationSettingsDto into
 * bindable picker and toggle state, and writes that state back into a DTO for
 * NotificationsSettingsService. RefreshData loads the DTO and passes it to LoadFromDto on the main
 * thread; Save reads the latest DTO under exclusive access, overwrites the fields this screen
 * owns, and saves it. Reactive subscriptions made in the constructor keep derived state in step:
 * button images, warning flags, and the transition-alert hour list, which is rebuilt whenever the
 * optional time window changes. Hours are shown as local DateTimes but stored as UTC hour numbers,
 * so loading and saving both match options by their UTC hour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using BradaRio.Core;
using BradaRio.Core.Models;
using BradaRio.Enums;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    using Translations = BradaRio.Translations.Translations;

    /// <summary>
    /// View model with one notification category per alert kind; each category's enabled flag,
    /// level option and permission together decide what is saved and which warnings appear.
    /// </summary>
    public class PushNotificationSettingsViewModel : ReactiveObject
    {
        /// <summary>
        /// Backing field for StartTime; null until first read or set, when the getter falls back to
        /// the first start option.
        /// </summary>
        private DateTime? _startTime;

        /// <summary>
        /// Backing field for EndTime; null until first read or set, when the getter falls back to
        /// the last end option.
        /// </summary>
        private DateTime? _endTime;

        private readonly INativeNotifications _nativeNotifications;
        
        /// <summary>
        /// Image file names returned by the Set…ButtonImage methods: the check mark for an enabled
        /// category, the cross for a disabled one.
        /// </summary>
        private const string ImageNotificationsEnabled = "green_check_mark.png";
        private const string ImageNotificationsDisabled = "red_cross.png";

        /// <summary>
        /// True only while LoadFromDto runs, so IsTimeWindowOkAsync skips its conflict check and
        /// alert while properties are set one after another.
        /// </summary>
        private bool _loadingFromDto;

        /// <summary>
        /// Returns a new instance on every read, built with the authorization service from the
        /// Splat locator; it is not a shared singleton.
        /// </summary>
        public static PushNotificationSettingsViewModel Instance
        {
            get
            {
                return new PushNotificationSettingsViewModel(Locator.Current.GetService<IAuthorizationService>());
            }
        }
        
        /// <summary>
        /// Twenty-four local DateTimes for today at minute 0 (00:00 to 23:00); StartTime only
        /// accepts values from this list.
        /// </summary>
        public IList<DateTime> StartTimeOptions { get; }
        
        /// <summary>
        /// With management-settings permission the heat remark is formatted with the two named heat
        /// settings; without it every remark property returns the same generic text.
        /// </summary>
        public string PushNotificationsRemarkHeat
        {
            get
            {
                if (HasManagementSettingsPermission)
                    return string.Format(Translations.PushNotificationSettingsWarningHeat,
                        Translations.Setting_GeenTochtVerdacht, Translations.Setting_GeenTochtOpkomend);

                return Translations.PushNotificationSettingsWarningWithoutInfo;
            }
        }
        
        public string PushNotificationsRemarkHealth 
        {
            get
            {
                if(HasManagementSettingsPermission) 
                    return string.Format(Translations.PushNotificationSettingsWarningHealth, 
                        Translations.Setting_GeenGezondheidVerdacht, 
                        Translations.Setting_MinSuspiciousHealthDuration);
                return Translations.PushNotificationSettingsWarningWithoutInfo;
            }
        }

        public string PushNotificationsRemarkGroupAlerts{
            get
            {
                if (HasManagementSettingsPermission)
                    return Translations.PushNotificationSettingsWarningGroupAlerts;
                
                return Translations.PushNotificationSettingsWarningWithoutInfo;
            }
        }

        public string PushNotificationsRemarkTransitionAlerts
        {
            get
            {
                if (HasManagementSettingsPermission)
                    return Translations.PushNotificationSettingsWarningTransitionAlerts;
                
                return Translations.PushNotificationSettingsWarningWithoutInfo;
            }
        }
            
        
        /// <summary>
        /// Twenty-four local DateTimes for today at minute 59 (00:59 to 23:59), so an end hour
        /// covers its whole hour.
        /// </summary>
        public IList<DateTime> EndTimeOptions { get; }
        
        /// <summary>
        /// Replaced, not edited, by SetTransitionAlertHourRangeAsync, so the picker sees a new list
        /// limited to the current time window.
        /// </summary>
        [Reactive]
        public IList<DateTime> TransitionAlertNotificationHourOptions { get; set; }
        
        /// <summary>
        /// Key/label pairs; the key is what is stored in the DTO level field and the label is the
        /// translated display text.
        /// </summary>
        public IList<KeyValuePair<string, string>> HeatLevelOptions { get; }
        
        public IList<KeyValuePair<string, string>> HealthLevelOptions { get; }
        
        public IList<KeyValuePair<string, string>> GroupAlertLevelOptions { get; }

        /// <summary>
        /// Selected entries are KeyValuePair structs, so comparisons in this class use their Key
        /// and never check for null.
        /// </summary>
        [Reactive]
        public KeyValuePair<string, string> SelectedMinHealthLevelOption { get; set; }
        
        [Reactive]
        public KeyValuePair<string, string> SelectedMinGroupAlertLevelOption { get; set; }
        
        [Reactive] 
        public KeyValuePair<string, string> SelectedMinHeatLevelOption { get; set; }
        
        [Reactive]
        public DateTime SelectedTransitionAlertNotificationHour { get; set; }
        
        /// <summary>
        /// When false, the time window is ignored: the transition-alert hours span all 24 hours and
        /// Save stores null start and end hours.
        /// </summary>
        [Reactive]
        public bool UseTimeWindow { get; set; }
        
        [Reactive]
        public string PushNotificationsBetween { get; set; }

        /// <summary>
        /// Reading without a prior set stores and returns the first option (00:00); setting a value
        /// that is not in StartTimeOptions stores that first option instead.
        /// </summary>
        public DateTime StartTime
        {
            // The assignment inside the parentheses caches the default in _startTime, so later
            // reads return the same DateTime.
            get => _startTime ?? (_startTime = StartTimeOptions.First()).Value;

            set
            {
                // Contains compares the full DateTime, so a value from another day or with minutes
                // other than 0 is replaced by 00:00.
                if (StartTimeOptions.Contains(value))
                {
                    this.RaiseAndSetIfChanged(ref _startTime, value);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _startTime, StartTimeOptions.First());
                }
            }
        }

        /// <summary>
        /// Mirrors StartTime but defaults to and falls back on the last end option (23:59) when
        /// unset or given a value outside EndTimeOptions.
        /// </summary>
        public DateTime EndTime
        {
            get => _endTime ?? (_endTime = EndTimeOptions.Last()).Value;

            set
            {
                if (EndTimeOptions.Contains(value))
                {
                    this.RaiseAndSetIfChanged(ref _endTime, value);
                }
                else
                {
                    this.RaiseAndSetIfChanged(ref _endTime, EndTimeOptions.Last());
                }
            }
        }
        
        [Reactive]
        public bool SoundEnabled { get; set; }
        
        [Reactive]
        public bool CowSoundEnabled { get; set; }
        
        /// <summary>
        /// Cow sound is only offered when sound is on and Android notification channels are not in
        /// use; the SoundEnabled subscription keeps this in sync.
        /// </summary>
        [Reactive]
        public bool ShowCowSound { get; set; }

        [Reactive]
        public bool HeatNotificationsEnabled { get; set; }
        
        [Reactive]
        public bool HealthNotificationsEnabled { get; set; }
        
        [Reactive]
        public bool GroupNotificationsEnabled { get; set; }

        [Reactive]
        public bool GroupAlertsNotificationsEnabled { get; set; }

        [Reactive]
        public bool TransitionAlertsNotificationsEnabled { get; set; }
        
        [Reactive]
        public bool SystemNotificationsEnabled { get; set; }
        
        [Reactive]
        public bool TemperatureNotificationsEnabled { get; set; }
        
        [Reactive]
        public string DeviceToken { get; set; }

        [Reactive]
        public string InstallationId { get; set; }

        [Reactive]
        public bool HasHealthPermission { get; set; }
        
        [Reactive]
        public bool HasSystemPermission { get; set; }
        
        [Reactive]
        public bool HasHeatPermission { get; set; }

        [Reactive]
        public bool HasGroupAlertsPermission { get; set; }

        [Reactive] 
        public bool HasTransitionAlertsPermission { get; set; }

        /// <summary>
        /// Warning flags are recomputed by the Toggle…Warning methods whenever the related level or
        /// enabled flag changes.
        /// </summary>
        [Reactive]
        public bool ShowHeatManagementSettingWarning { get; set; }
        
        [Reactive]
        public bool ShowHealthManagementSettingWarning { get; set; }
        
        [Reactive]
        public bool ShowGroupAlertsManagementSettingWarning { get; set; }
        
        [Reactive]
        public bool ShowTransitionAlertsManagementSettingWarning { get; set; }
        
        [Reactive]
        public bool HasManagementSettingsPermission { get; set; }

        [Reactive]
        public string HeatButtonImage { get; set; }

        [Reactive]
        public string HealthButtonImage { get; set; }
        
        [Reactive]
        public string GroupAlertsButtonImage { get; set; }

        [Reactive] 
        public string TransitionAlertsButtonImage { get; set; }
        
        [Reactive]
        public string SystemButtonImage { get; set; }

        [Reactive]
        public string Xamarin5Hack { get; set; }
        
        /// <summary>
        /// Both properties ask the native notifications service on every read; the value is not
        /// cached.
        /// </summary>
        public bool NotUsingAndroidNotificationChannels => !UsingAndroidNotificationChannels;
        public bool UsingAndroidNotificationChannels => _nativeNotifications.UsingAndroidNotificationChannels();


        /// <summary>
        /// Builds all option lists and reads permissions before subscribing, because WhenAnyValue
        /// emits the current value on subscription and the handlers read these lists and flags.
        /// </summary>
        public PushNotificationSettingsViewModel(IAuthorizationService authorizationService)
        {
            _nativeNotifications = Locator.Current.GetService<INativeNotifications>();
            
            // Every option list is built from DateTime.Now at construction time, so all options
            // carry today's date in local time.
            StartTimeOptions = Enumerable.Range(0, 24).Select(i =>
                new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, i, 0, 0, DateTimeKind.Local)).ToList();
            EndTimeOptions = Enumerable.Range(0, 24).Select(i =>
                new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, i, 59, 0, DateTimeKind.Local)).ToList();

            // Starts as the full 0–23 range; it is narrowed only once the time-window subscription
            // fires.
            TransitionAlertNotificationHourOptions = Enumerable.Range(0, 24).Select(i =>
                new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, i, 0, 0, DateTimeKind.Local))
                .ToList();

            HeatLevelOptions = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("potential", Translations.Potential),
                new KeyValuePair<string, string>("suspicious", Translations.Suspect),
                new KeyValuePair<string, string>("heat", Translations.CowEvent_Heat)
            };

            HealthLevelOptions = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("suspicious", Translations.Suspect),
                new KeyValuePair<string, string>("sick", Translations.Sick),
                new KeyValuePair<string, string>("verysick", Translations.VerySick),
                new KeyValuePair<string, string>("nomovement", Translations.NoMovement)
            };

            GroupAlertLevelOptions = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("suspicious", Translations.Suspect),
                new KeyValuePair<string, string>("sick", Translations.Sick),
            };
            
            // Loads every physical group from the local database and sorts it with
            // PhysicalGroupModelNameComparer; Save reads IsSelected on these objects to build the
            // group list.
            AllGroups = Database.Connection.Table<PhysicalGroupModel>().ToList();
            AllGroups.Sort(new PhysicalGroupModelNameComparer());

            // Each Has…Permission flag is read once here and is not refreshed later; the
            // Load…FromDto methods and warnings depend on them.
            HasHealthPermission = authorizationService.HasPermission(Permissions.KoeOverzichtGezondheidAttenties);
            HasSystemPermission = authorizationService.HasPermission(Permissions.Systeeminformatie);
            HasHeatPermission = authorizationService.HasPermission(Permissions.KoeOverzichtTochtAttenties);
            HasManagementSettingsPermission = authorizationService.HasPermission(Permissions.BedrijfsInstellingenBeheer);
            HasGroupAlertsPermission = authorizationService.HasPermission(Permissions.VoedingGroepAttenties);
            HasTransitionAlertsPermission = authorizationService.HasPermission(Permissions.VoedingTransitieAttenties);

            // Buffer(2, 1) pairs each (StartTime, EndTime, UseTimeWindow) tuple with the one
            // before it, so the handler gets the old and new values and can roll back. The initial
            // emission only opens the first buffer, so nothing runs until the first change.
            this.WhenAnyValue(x => x.StartTime, x => x.EndTime, x => x.UseTimeWindow)
                .Buffer(2, 1)
                .Select(b => (b[0], b[1]))
                .Subscribe(async x => 
                        await SetTransitionAlertHourRangeAsync(x)); 
            

            // Each level/enabled pair recomputes its warning flag; WhenAnyValue also emits once on
            // subscription, so the flags are set from the start.
            this.WhenAnyValue(x => x.SelectedMinHealthLevelOption, x => x.HealthNotificationsEnabled)
                .Subscribe(_ => ToggleShowHealthWarning());

            this.WhenAnyValue(x => x.SelectedMinHeatLevelOption, x => x.HeatNotificationsEnabled)
                .Subscribe(_ => ToggleShowHeatWarning());

            this.WhenAnyValue(x => x.SelectedMinGroupAlertLevelOption, x => x.GroupAlertsNotificationsEnabled)
                .Subscribe(_ => ToggleShowGroupAlertsWarning());
            
            this.WhenAnyValue(x => x.SelectedTransitionAlertNotificationHour, x => x.TransitionAlertsNotificationsEnabled)
                .Subscribe(_ => ToggleShowTransitionAlertsWarning());
            
            // Each enabled flag drives its button image, set once on subscription and again on
            // every change.
            this.WhenAnyValue(x => x.HeatNotificationsEnabled)
                .Subscribe(_ => SetHeatButtonImage());

            this.WhenAnyValue(x => x.HealthNotificationsEnabled)
                .Subscribe(_ => SetHealthButtonImage());
            
            this.WhenAnyValue(x => x.GroupAlertsNotificationsEnabled)
                .Subscribe(_ => SetGroupAlertsButtonImage());

            this.WhenAnyValue(x => x.TransitionAlertsNotificationsEnabled)
                .Subscribe(_ => SetTransitionAlertsButtonImage());
            
            this.WhenAnyValue(x => x.SystemNotificationsEnabled)
                .Subscribe(_ => SetSystemButtonImage());
            
            // Recomputes ShowCowSound only when SoundEnabled changes; a change in the native
            // channel setting is not observed.
            this.WhenAnyValue(x => x.SoundEnabled)
                .Subscribe(_ => ShowCowSound = SoundEnabled && NotUsingAndroidNotificationChannels);
        }

        /// <summary>
        /// Receives the previous and current time-window tuples. If an enabled window would exclude
        /// the selected transition-alert hour, it restores the previous values; otherwise it
        /// rebuilds the hour options to cover the window and reselects the same UTC hour.
        /// </summary>
        private async Task SetTransitionAlertHourRangeAsync(
            ((DateTime, DateTime, bool) preChange,
                (DateTime, DateTime, bool) postChange) timeWindow)
        {
            var previousStartTime = timeWindow.preChange.Item1;
            var previousEndTime = timeWindow.preChange.Item2;
            
            // Defaults describe the full day, used when no time window is active, which gives 24
            // options.
            var startHour = 0;
            var endHour = 23;
            var timeWindowOk = true;
            
            if (UseTimeWindow)
            {
                startHour = StartTime.Hour;
                endHour = EndTime.Hour;
                timeWindowOk = await IsTimeWindowOkAsync(startHour, endHour);
            }
            
            // Restoring the old values fires the subscription again; this time the old window
            // passes the check, so the options are rebuilt for it.
            if (!timeWindowOk)
            {
                StartTime = previousStartTime;
                EndTime = previousEndTime;
                UseTimeWindow = timeWindow.preChange.Item3;
            }
            else
            {
                var transitionAlertNotificationHourOptions = new List<DateTime>();

                // Counts the hours inclusively and wraps past midnight: 8 to 17 gives 17 - 8 + 1 =
                // 10 hours, while 22 to 2 gives 24 - 22 + 2 + 1 = 5 hours (22, 23, 0, 1, 2).
                var numberOfHours = startHour <= endHour ? endHour - startHour + 1 : 24 - startHour + endHour + 1;
                // Options are added by AddHours from startHour, so in a wrapping window the hours
                // after midnight fall on the next calendar day.
                var today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, startHour, 0, 0, DateTimeKind.Local);
                for (var i = 0; i < numberOfHours; i++)
                {
                    transitionAlertNotificationHourOptions.Add(today.AddHours(i));
                }
                TransitionAlertNotificationHourOptions = transitionAlertNotificationHourOptions;

                // The hour is matched on UTC, the same basis used for saving. If no option
                // matches, FirstOrDefault yields default(DateTime) and the first option is used.
                var selectedHour = SelectedTransitionAlertNotificationHour.ToUniversalTime().Hour;
                var selectedTransitionAlertNotificationHour = TransitionAlertNotificationHourOptions.FirstOrDefault(time => time.ToUniversalTime().Hour == selectedHour);
                // Setting MinValue first means the final assignment always changes the property,
                // so its change is raised against the new option list even when the chosen hour
                // equals the previous one.
                SelectedTransitionAlertNotificationHour = DateTime.MinValue;
                SelectedTransitionAlertNotificationHour = selectedTransitionAlertNotificationHour == default(DateTime) ? TransitionAlertNotificationHourOptions.First() : selectedTransitionAlertNotificationHour;
            }
        }

        /// <summary>
        /// Returns false and shows an error alert when transition alerts are on and the selected
        /// hour lies outside startHour..endHour. While a DTO is loading, or with transition alerts
        /// off, it returns true without awaiting.
        /// </summary>
        private async Task<bool> IsTimeWindowOkAsync(int startHour, int endHour)
        {
            if (!_loadingFromDto && TransitionAlertsNotificationsEnabled)
            {
                // The first clause handles a normal window; the second handles one that wraps
                // midnight, where an hour is outside only if it is both before the start and after
                // the end. For example, window 22–2 and hour 10: 10 < 22 and 10 > 2, so it is
                // rejected; hour 23 is accepted.
                if ((startHour <= endHour && (SelectedTransitionAlertNotificationHour.Hour < startHour || SelectedTransitionAlertNotificationHour.Hour > endHour))
                      || (startHour > endHour && (SelectedTransitionAlertNotificationHour.Hour < startHour && SelectedTransitionAlertNotificationHour.Hour > endHour)))
                {
                    // The message is formatted with the start hour, end hour and the selected
                    // hour, all in local hours.
                    await Application.Current.MainPage.DisplayAlert(Translations.Error,
                        string.Format(Translations.ErrorMessageTimeWindowAndTransitionAlertNotificationHour, startHour, endHour, SelectedTransitionAlertNotificationHour.Hour), Translations.Ok).ConfigureAwait(false);
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// The five Set…ButtonImage methods each map one enabled flag to the check-mark or cross
        /// image; the constructor subscriptions call them.
        /// </summary>
        public void SetHeatButtonImage()
        {
            HeatButtonImage = HeatNotificationsEnabled ? ImageNotificationsEnabled : ImageNotificationsDisabled;
        }

        public void SetHealthButtonImage()
        {
            HealthButtonImage = HealthNotificationsEnabled ? ImageNotificationsEnabled : ImageNotificationsDisabled;
        }
        
        public void SetGroupAlertsButtonImage()
        {
            GroupAlertsButtonImage = GroupAlertsNotificationsEnabled ? ImageNotificationsEnabled : ImageNotificationsDisabled;
        }

        public void SetTransitionAlertsButtonImage()
        {
            TransitionAlertsButtonImage = TransitionAlertsNotificationsEnabled ? ImageNotificationsEnabled : ImageNotificationsDisabled;
        }
        
        public void SetSystemButtonImage()
        {
            SystemButtonImage = SystemNotificationsEnabled ? ImageNotificationsEnabled : ImageNotificationsDisabled;
        }        
        
        /// <summary>
        /// Loads the stored settings as a task, turns it into an observable and applies it with
        /// LoadFromDto on the UI scheduler, because LoadFromDto sets bound properties.
        /// </summary>
        public void RefreshData()
        {
            Locator.Current.GetService<NotificationsSettingsService>().LoadSettings()
                .ToObservable()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(LoadFromDto);
        }

        /// <summary>
        /// The health warning shows only for the lowest level, "suspicious", and only while health
        /// notifications are enabled and permitted.
        /// </summary>
        private void ToggleShowHealthWarning()
        {
            ShowHealthManagementSettingWarning = SelectedMinHealthLevelOption.Key == "suspicious" &&
                                                 HealthNotificationsEnabled &&
                                                 HasHealthPermission;
        }

        /// <summary>
        /// The result depends only on the enabled flag and permission; the selected level also
        /// triggers this method but does not change the result.
        /// </summary>
        private void ToggleShowGroupAlertsWarning()
        {
            ShowGroupAlertsManagementSettingWarning = GroupAlertsNotificationsEnabled && HasGroupAlertsPermission;
        }

        private void ToggleShowTransitionAlertsWarning()
        {
            ShowTransitionAlertsManagementSettingWarning = TransitionAlertsNotificationsEnabled && HasTransitionAlertsPermission;
        }
        
        /// <summary>
        /// The heat warning shows for any level except "heat" (the "potential" and "suspicious"
        /// options) while heat notifications are enabled and permitted.
        /// </summary>
        private void ToggleShowHeatWarning()
        {
            ShowHeatManagementSettingWarning = SelectedMinHeatLevelOption.Key != "heat" &&
                                               HeatNotificationsEnabled &&
                                               HasHeatPermission;
        }
        
        /// <summary>
        /// Applies a DTO to every setting; a null DTO gives defaults: no time window, no sound, no
        /// groups, system and temperature on, and each permitted alert category enabled at its
        /// first level.
        /// </summary>
        public void LoadFromDto(NotificationSettingsDto dto)
        {
            try
            {
                // Set before any property changes, because setting StartTime, EndTime and
                // UseTimeWindow below fires the time-window subscription and would otherwise show
                // validation alerts during loading.
                _loadingFromDto = true;
                
                DeviceToken = dto?.DeviceToken;
                InstallationId = dto?.InstallationId;

                // The time window is loaded before the transition alerts. While loading,
                // IsTimeWindowOkAsync returns without awaiting, so the subscription rebuilds
                // TransitionAlertNotificationHourOptions synchronously inside these setters,
                // before LoadTransitionAlertsFromDto picks from that list.
                LoadTimeWindowFromDto(dto);
                
                // Matches what Save writes: null means no sound, "default" means plain sound, and
                // any other value means cow sound.
                SoundEnabled = dto?.Sound != null;
                CowSoundEnabled = dto?.Sound != null && dto?.Sound != "default";
                
                LoadHealthFromDto(dto);
                LoadHeatFromDto(dto);
                
                // Group notifications count as enabled only when at least one group id is stored;
                // Save writes an empty array when they are off.
                GroupNotificationsEnabled = dto?.Groups != null && dto.Groups.Length > 0;

                // A DTO value of null or false turns these off; only a missing DTO defaults them
                // to on.
                SystemNotificationsEnabled = dto == null || dto.System == true;
                TemperatureNotificationsEnabled = dto == null || dto.Temperature == true;

                LoadGroupAlertFromDto(dto);
                LoadTransitionAlertsFromDto(dto);
            }
            catch (Exception e)
            {
                LogHost.Log(this).Warn(e, "Error parsing notification settings DTO");
                throw;
            }
            finally
            {
                // Reset in finally so a failed load, which is logged and rethrown above, does not
                // leave the time-window check switched off.
                _loadingFromDto = false;
            }
        }

        /// <summary>
        /// Heat is enabled only with permission and either no DTO or a HeatLevel that matches a
        /// known key; a null or unknown level therefore disables it and resets the selection to the
        /// first option.
        /// </summary>
        private void LoadHeatFromDto(NotificationSettingsDto dto)
        {
            HeatNotificationsEnabled = HasHeatPermission && (dto == null || HeatLevelOptions.Any(pair => pair.Key == dto.HeatLevel));
            
            // Inside the enabled branch, a non-null DTO already has a matching level, so First
            // cannot fail; a null DTO takes the first option, "potential".
            if(HeatNotificationsEnabled)
                SelectedMinHeatLevelOption = dto?.HeatLevel != null
                    ? HeatLevelOptions.First(pair => pair.Key == dto?.HeatLevel)
                    : HeatLevelOptions.First();
            else
                SelectedMinHeatLevelOption = HeatLevelOptions.First();
        }

        private void LoadHealthFromDto(NotificationSettingsDto dto)
        {
            // Same rules as heat: with a DTO, only a recognised HealthLevel enables health
            // notifications, and the first option ("suspicious") is the fallback.
            HealthNotificationsEnabled = HasHealthPermission && (dto == null || HealthLevelOptions.Any(pair => pair.Key == dto.HealthLevel));

            if (HealthNotificationsEnabled)
                SelectedMinHealthLevelOption = dto?.HealthLevel != null
                ? HealthLevelOptions.FirstOrDefault(pair => pair.Key == dto.HealthLevel)
                : HealthLevelOptions.First();
            else
                SelectedMinHealthLevelOption = HealthLevelOptions.First();
            
        }

        /// <summary>
        /// Resets to 00:00–23:59, then maps each stored UTC hour string to the local option with
        /// that UTC hour. For example, at UTC+2 a stored "6" selects 08:00.
        /// </summary>
        private void LoadTimeWindowFromDto(NotificationSettingsDto dto)
        {
            StartTime = StartTimeOptions[0];
            if (dto?.TimeWindowHourStart != null && int.TryParse(dto.TimeWindowHourStart, out var startTimeHourUtc))
            {
                // First throws when no option has that UTC hour, for example when the stored hour
                // is outside 0–23; LoadFromDto logs that exception and rethrows it.
                StartTime = StartTimeOptions.First(time => time.ToUniversalTime().Hour == startTimeHourUtc);
            }

            EndTime = EndTimeOptions[EndTimeOptions.Count-1];
            if (dto?.TimeWindowHourEnd != null)
            {
                if (int.TryParse(dto?.TimeWindowHourEnd, out var endTimeHourUtc))
                {
                    EndTime = EndTimeOptions.First(time => time.ToUniversalTime().Hour == endTimeHourUtc);
                }
            }

            // The window is active only when both hour strings are non-blank; an unparsable pair
            // still activates it, using the reset defaults.
            UseTimeWindow = dto != null && !string.IsNullOrWhiteSpace(dto.TimeWindowHourStart) && !string.IsNullOrWhiteSpace(dto.TimeWindowHourEnd);
        }
        
        /// <summary>
        /// Transition alerts are enabled with permission and either no DTO or a stored hour. The
        /// stored UTC hour, or Constants.DefaultTransitionAlertsHourUtc, is then looked up in the
        /// current, possibly window-limited, option list.
        /// </summary>
        private void LoadTransitionAlertsFromDto(NotificationSettingsDto dto)
        {
            TransitionAlertsNotificationsEnabled = HasTransitionAlertsPermission && (dto == null || dto.TransitionAlertNotificationHour.HasValue);
            var selectedTransitionAlertNotificationHour = TransitionAlertsNotificationsEnabled && dto != null && dto.TransitionAlertNotificationHour.HasValue 
                ? dto.TransitionAlertNotificationHour.Value 
                : Constants.DefaultTransitionAlertsHourUtc;
            
            // FirstOrDefault returns default(DateTime) when the hour lies outside the current
            // window, and the first option is used instead.
            var selectedTransitionAlertNotificationHourInPickerOptions = TransitionAlertNotificationHourOptions.FirstOrDefault(time => time.ToUniversalTime().Hour == selectedTransitionAlertNotificationHour);
            SelectedTransitionAlertNotificationHour = selectedTransitionAlertNotificationHourInPickerOptions == default(DateTime) ? TransitionAlertNotificationHourOptions.First() : selectedTransitionAlertNotificationHourInPickerOptions;
        }
        
        private void LoadGroupAlertFromDto(NotificationSettingsDto dto)
        {
            GroupAlertsNotificationsEnabled = HasGroupAlertsPermission && (dto == null || GroupAlertLevelOptions.Any(pair => pair.Key == dto.GroupAlertLevel));

            if (GroupAlertsNotificationsEnabled)
                SelectedMinGroupAlertLevelOption = dto?.GroupAlertLevel != null 
                    ? GroupAlertLevelOptions.FirstOrDefault(pair => pair.Key == dto.GroupAlertLevel) 
                    : GroupAlertLevelOptions.First();
            else
                SelectedMinGroupAlertLevelOption = GroupAlertLevelOptions.First();
        }

        /// <summary>
        /// Writes the screen's state into the stored settings. Fields this method does not assign
        /// keep the values just loaded, so a concurrent change to them is not overwritten.
        /// </summary>
        public async Task Save()
        {
            var notificationsSettingsService = Locator.Current.GetService<NotificationsSettingsService>();

            try
            {
                // Exclusive access is held across load and save so no other caller of the service
                // changes the settings in between; finally always releases it, even on failure.
                await notificationsSettingsService.RequestExclusiveAccess().ConfigureAwait(false);
                var dto = await notificationsSettingsService.LoadSettings().ConfigureAwait(false);

                // Hours are saved as UTC hour strings, the same form LoadTimeWindowFromDto parses;
                // with no time window both are null.
                dto.TimeWindowHourStart = UseTimeWindow ? $"{StartTime.ToUniversalTime().Hour}" : null;
                dto.TimeWindowHourEnd = UseTimeWindow ? $"{EndTime.ToUniversalTime().Hour}" : null;
                // Sound is encoded as null (off), "default" (plain sound) or the cow sound file
                // name; LoadFromDto decodes it back from these three values.
                dto.Sound = SoundEnabled ? (CowSoundEnabled ? "cow-moo1.caf" : "default") : null;
                dto.HealthLevel = HealthNotificationsEnabled ? SelectedMinHealthLevelOption.Key : null;
                dto.HeatLevel = HeatNotificationsEnabled ? SelectedMinHeatLevelOption.Key : null;
                // Stores the ids of the groups marked IsSelected in AllGroups, cast to int; an
                // empty array means group notifications are off.
                dto.Groups = GroupNotificationsEnabled
                    ? AllGroups.Where(model => model.IsSelected).Select(model => (int) model.Id).ToArray()
                    : new int[0];
                dto.System = SystemNotificationsEnabled;
                dto.Temperature = TemperatureNotificationsEnabled;
                dto.GroupAlertLevel =
                    GroupAlertsNotificationsEnabled ? SelectedMinGroupAlertLevelOption.Key : null;
                // A null hour marks transition alerts as disabled, which is how
                // LoadTransitionAlertsFromDto tells them apart.
                dto.TransitionAlertNotificationHour = TransitionAlertsNotificationsEnabled ? SelectedTransitionAlertNotificationHour.ToUniversalTime().Hour : (int?) null;

                await notificationsSettingsService.SaveSettings(dto).ConfigureAwait(false);
            }
            finally
            {
                notificationsSettingsService.ReleaseExclusiveAccess();
            }
        }

        /// <summary>
        /// Filled and sorted in the constructor; the IsSelected flags on these models are the group
        /// choices Save writes.
        /// </summary>
        public List<PhysicalGroupModel> AllGroups { get; set; }

        /// <summary>
        /// Opens the app's Android notification settings only when notification channels are in
        /// use; any exception is logged and not rethrown.
        /// </summary>
        public void ShowAndroidNotificationSettings()
        {
            try
            {
                if (_nativeNotifications.UsingAndroidNotificationChannels())
                {
                    _nativeNotifications.ShowAndroidNotificationSettings();
                }
            }
            catch (Exception e)
            {
                LogHost.Log(this).Warn(e, "Error when trying to goto the Android NotificationSettings page for this app");
            }
        }

        /// <summary>
        /// With channels in use, opens the given channel's settings when notifications are enabled
        /// and the app-level settings otherwise; exceptions are logged, not rethrown.
        /// </summary>
        public void ShowAndroidNotificationChannelSettings(string channelId)
        {
            try
            {
                if (_nativeNotifications.UsingAndroidNotificationChannels())
                {
                    var notificationsAreEnabled = _nativeNotifications.AreNotificationsEnabled();

                    // A null result is treated like false, so unknown state leads to the app-level
                    // settings page.
                    if (notificationsAreEnabled.HasValue && notificationsAreEnabled.Value)
                    {
                        _nativeNotifications.ShowAndroidNotificationChannelSettings(channelId);
                    }
                    else
                    {
                        _nativeNotifications.ShowAndroidNotificationSettings();
                    }
                }
            }
            catch (Exception e)
            {
                LogHost.Log(this).Warn(e, "Error when trying to goto the Android Notification Channel Settings for " + channelId);
            }
        }
    }
}
