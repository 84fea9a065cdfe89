/*
 * Serves a fixed demo data set in place of the live service by loading stored pages through
 * DemoFileManager and returning them as already completed tasks. Stored timestamps are moved
 * forward so each cow's newest temperature reading lands near the current time. CalculateTimeShift
 * builds one offset per animal, at most once per local calendar day, and the per-cow data methods
 * call it first and then add that animal's offset to every timestamp they return. Group nutrition
 * series work out their own offset on each call from their newest entry. Filtered overloads call
 * their unfiltered twin and narrow the result, and the linked-animal and physical-group methods
 * build on GetAnimalPage. Methods outside the demo scope return empty or default results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BradaRio.Core.Models;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using Demo;
using Refit;

namespace BradaRio.Demo
{
    /// <summary>
    /// Every method completes synchronously through Task.FromResult or Task.CompletedTask, so
    /// awaiting callers and the .Result calls inside this class never block.
    /// </summary>
    public class BradaRioServiceDemo : IIBradaRioService
    {
        /// <summary>
        /// Lets only one call at a time run the daily rebuild of _timeShifts, so two first calls on
        /// the same day cannot build the dictionary together. Only CalculateTimeShift() takes this
        /// lock.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Offset per animal id, added to that animal's stored timestamps. It is null until the
        /// first CalculateTimeShift() call, which is why every method that indexes it calls that
        /// first.
        /// </summary>
        private Dictionary<long, TimeSpan> _timeShifts;

        /// <summary>
        /// Local time of the last rebuild, and null if no rebuild has run yet. Only its date part
        /// is compared.
        /// </summary>
        private DateTime? _lastTimeshiftCalculation;

        /// <summary>
        /// Rebuilds the offsets at most once per local calendar day. Example: a rebuild late in the
        /// evening is reused until local midnight, and the first call after that rebuilds, so the
        /// newest readings move up to the new current time.
        /// </summary>
        private void CalculateTimeShift()
        {
            lock(_lock)
            {
                // Returns early when the last rebuild fell on today's local date. DateTime.Now is
                // used on both sides, so this check stays in local time even though the offsets
                // themselves are measured against UtcNow.
                if (_lastTimeshiftCalculation != null)
                {
                    if (_lastTimeshiftCalculation.Value.Date == DateTime.Now.Date)
                    {
                        return;
                    }
                }
                
                // Starting from a new dictionary keeps Add below from colliding with keys left
                // over from the previous rebuild, and drops animals no longer in the file. Each id
                // must still appear only once in the file, because Dictionary.Add throws on a
                // duplicate key.
                _timeShifts = new Dictionary<long, TimeSpan>();
                var animalFile = DemoFileManager.GetFile<AnimalPageModel>(DemoFileManager.FilenameTemplates.AllAnimals);
                // When the file lookup yields null, the dictionary stays empty but the timestamp
                // below is still set, so no new attempt is made until the next day.
                if (animalFile != null)
                {
                    foreach (var a in animalFile.Animals)
                    {
                        // Keys come from the same all-animals file that GetAnimalPage,
                        // GetSystemStatusPage and GetPhysicalGroups read, so the ids those methods
                        // index by are present here.
                        CalculateTimeShift(a.Id);
                    }
                }
                
                // This is set after the loop and inside the lock, so a call that was waiting on
                // the lock sees the finished dictionary and returns early.
                _lastTimeshiftCalculation = DateTime.Now;
            }
            
        }

        /// <summary>
        /// The offset is the current UTC time minus the animal's newest temperature time, so adding
        /// it moves that reading to the moment of calculation. Example: if the newest reading is
        /// 400 days and 2 hours old, the shift is 400 days 2 hours, and a reading one day older
        /// then lands exactly one day ago.
        /// </summary>
        private void CalculateTimeShift(long animalId)
        {
            var temp = DemoFileManager.GetCowFile<TemperaturePageModel>(DemoFileManager.FilenameTemplates.Temperature, animalId);
            var latestDate = temp.AnimalTemperatures.Max(h => h.Time);

            _timeShifts.Add(animalId, DateTime.UtcNow - latestDate);
        }

        /// <summary>
        /// Returns a single-company list built from DemoState.Company, with Total fixed at 1 to
        /// match.
        /// </summary>
        public Task<CompaniesListModel> GetCompanies()
        {
            CalculateTimeShift();
            
            var page = new CompaniesListModel
            {
                Total = 1,
                Companies = new List<CompanyModel>{DemoState.Company}
            };

            return Task.FromResult(page);
        }

        /// <summary>
        /// Returns every animal in the all-animals file whatever page and pagesize are. Before
        /// returning, it replaces names and registration numbers with numbered demo labels and
        /// moves each date field by that animal's offset.
        /// </summary>
        public Task<AnimalPageModel> GetAnimalPage(int page, int pagesize)
        {
            CalculateTimeShift();
            
            var animalFile = DemoFileManager.GetFile<AnimalPageModel>(DemoFileManager.FilenameTemplates.AllAnimals);
            if (animalFile != null)
            {
                // The counter follows file order from 1, so the third animal becomes "Cow 3" with
                // registration "Demo 3". The labels stay stable for as long as the file order
                // does.
                int counter = 1;
                foreach (var a in animalFile.Animals)
                {
                    // Plain indexing works because CalculateTimeShift keyed every id from this
                    // same file.
                    var shift = _timeShifts[a.Id];
                    
                    a.Name = $"Cow {counter}";
                    a.RegistrationNr = $"Demo {counter}";
                    a.DateOfBirth = a.DateOfBirth + shift;
                    a.LastCalvingDate = a.LastCalvingDate + shift;
                    a.LastInseminationDate = a.LastInseminationDate + shift;
                    a.DateImpregnation = a.DateImpregnation + shift;
                    a.DateLastFertilityEvent = a.DateLastFertilityEvent + shift;
                    a.ExpectedCalvingDate = a.ExpectedCalvingDate + shift;
                    a.LastHeatDate = a.LastHeatDate + shift;
                    a.PregnancyDate = a.PregnancyDate + shift;
                    
                    counter++;
                }
            }
            // animalFile is returned as it is, so the task result is null when the file lookup
            // yields null.
            return Task.FromResult(animalFile);
        }

        /// <summary>
        /// Filters the full linked-animal list in memory. page and pagesize pass through unchanged,
        /// and Total is reset to the number of matches. string.Contains here is case-sensitive and
        /// ordinal.
        /// </summary>
        public Task<LinkedAnimalsPageModel> GetLinkedAnimalPage(string filter, int page, int pagesize, bool showAnimalName)
        {
            CalculateTimeShift();
            
            var result = GetLinkedAnimalPage(page, pagesize, showAnimalName).Result;
            // The field searched besides MAC and registration depends on showAnimalName: the demo
            // name when true, the animal number as text when false. Example: with false, the
            // filter "Cow" no longer matches through "Cow n", so only MAC addresses or
            // registrations containing it qualify.
            result.LinkedAnimals = result.LinkedAnimals.Where(a
                => a.MacAddress.Contains(filter)
                   || a.RegNr.Contains(filter)
                   || (showAnimalName && a.AnimalName.Contains(filter))
                   || (!showAnimalName && a.AnimalNr.ToString().Contains(filter))).ToList();
            result.Total = result.LinkedAnimals.Count;
            return Task.FromResult(result);
        }

        /// <summary>
        /// Builds the list from GetAnimalPage, so names and registrations are the demo labels. Only
        /// animals with a non-blank DeviceId are included, and that DeviceId is reported as the MAC
        /// address. Total counts the linked animals, not all animals.
        /// </summary>
        public Task<LinkedAnimalsPageModel> GetLinkedAnimalPage(int page, int pagesize, bool showAnimalName)
        {
            CalculateTimeShift();
            
            var model = new LinkedAnimalsPageModel
            {
                LinkedAnimals = new List<LinkedAnimalModel>()
            };

            // .Result returns at once because GetAnimalPage completes synchronously.
            var animals = GetAnimalPage(page, pagesize).Result;

            foreach (var a in animals.Animals)
            {
                if (string.IsNullOrWhiteSpace(a.DeviceId))
                    continue;
                
                model.LinkedAnimals.Add(new LinkedAnimalModel
                {
                    Id = a.Id,
                    MacAddress = a.DeviceId,
                    AnimalNr = a.AnimalNr,
                    AnimalName = a.Name,
                    AnimalStatus = (int) a.Status,
                    RegNr = a.RegistrationNr
                });
            }

            model.Page = page;
            model.Total = model.LinkedAnimals.Count;
            model.PageSize = pagesize;

            return Task.FromResult(model);
        }

        /// <summary>
        /// modifiedSince is not consulted, so every call returns the full shifted page as if all
        /// animals had changed.
        /// </summary>
        public Task<AnimalPageModel> GetModifiedAnimalPage(int page, int pagesize, string modifiedSince)
        {
            return GetAnimalPage(page, pagesize);
        }

        /// <summary>
        /// Grants the demo user a fixed permission set. Each string is the enum member name from
        /// ToString(), so renaming a Permissions member changes the string returned here.
        /// </summary>
        public Task<SecurityPageModel> GetSecurity()
        {
            CalculateTimeShift();
            
            var model = new SecurityPageModel
            {
                Permissions = new List<string>
                {
                    Permissions.VoedingGroepsoverzicht.ToString(),
                    Permissions.VoedingGedragRondomGebeurtenis.ToString(),
                    Permissions.Koppelen.ToString(),
                    Permissions.Ontkoppelen.ToString(),
                    Permissions.KoeDetailsActiviteit.ToString(),
                    Permissions.KoeDetailsGedrag.ToString(),
                    Permissions.KoeDetailsTemperatuur.ToString(),
                    Permissions.KoeDetailsTransitiePeriode.ToString(),
                    Permissions.KoeDetailsNutrition.ToString(),
                    Permissions.KoeOverzichtTochtAttenties.ToString(),
                    Permissions.KoeOverzichtGezondheidAttenties.ToString(),
                    Permissions.FertilityInsights.ToString() ,
                    Permissions.KoeOverzichtHerkauwMinuten.ToString(),
                    Permissions.VoedingTransitieAttenties.ToString(),
                    Permissions.VoedingGroepAttenties.ToString(),
                    Permissions.SnoozeAlerts.ToString()
                }
            };

            return Task.FromResult(model);
        }

        /// <summary>
        /// Each alert is moved by its own animal's offset, so it lines up with that cow's activity
        /// and temperature data. An AnimalId absent from the all-animals file makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        public Task<AlertPageModel> GetAlertPage(int page, int pagesize)
        {
            CalculateTimeShift();
            
            var model = DemoFileManager.GetFile<AlertPageModel>(DemoFileManager.FilenameTemplates.Alerts);

            foreach (var alert in model.Alerts)
            {
                var shift = _timeShifts[alert.AnimalId];
                alert.AlertDateTime = alert.AlertDateTime + shift;
                alert.HealthAlertDateTime = alert.HealthAlertDateTime + shift;
                alert.HeatAlertDateTime = alert.HeatAlertDateTime + shift;
            }
            
            return Task.FromResult(model);
        }

        /// <summary>
        /// As with GetAlertPage, each transition alert date moves by its animal's offset, and an
        /// unknown AnimalId throws KeyNotFoundException.
        /// </summary>
        public Task<TransitionAlertPageModel> GetTransitionAlertPage(int page, int pagesize)
        {
            CalculateTimeShift();
            
            var model = DemoFileManager.GetFile<TransitionAlertPageModel>(DemoFileManager.FilenameTemplates.TransitionAlerts);

            foreach (var alert in model.TransitionAlerts)
            {
                var shift = _timeShifts[alert.AnimalId];
                alert.LastAlertDate = alert.LastAlertDate + shift;
            }
            
            return Task.FromResult(model);
        }

        /// <summary>
        /// Group alerts carry no animal offset. Every LastAlertDate is overwritten with the current
        /// UTC time, so all group alerts appear to have just fired.
        /// </summary>
        public Task<GroupAlertsPageModel> GetGroupAlertPage(int page, int pagesize)
        {
            CalculateTimeShift();
            
            var model = DemoFileManager.GetFile<GroupAlertsPageModel>(DemoFileManager.FilenameTemplates.GroupAlerts);

            foreach (var alert in model.GroupAlerts)
            {
                alert.LastAlertDate = DateTime.UtcNow;
            }
            
            return Task.FromResult(model);
        }

        /// <summary>
        /// The empty list lets callers iterate without a null check.
        /// </summary>
        public Task<ActionAlertsPageModel> GetActionAlertPage(int page, int pagesize)
        {
            var model = new ActionAlertsPageModel()
            {
                ActionAlerts = new List<ActionAlertModel>() // Not implemented in MVP1
            };
            return Task.FromResult(model);
        }

        /// <summary>
        /// Completes at once and discards the given alerts.
        /// </summary>
        public Task CreateActionAlerts(IList<ActionAlertCreatedModel> alertActionCreatedCommands)
        {
            return Task.CompletedTask; // Not implemented in MVP1
        }

        public Task<string> GetAlertPageRaw(int page, int pagesize)
        {
            // Not implemented in mvp1
            return Task.FromResult("");
        }

        /// <summary>
        /// Derives one device per animal with a non-blank DeviceId and reports each as an active
        /// SensOor device; no device file is read. Total is the device count, and Page and PageSize
        /// echo the arguments.
        /// </summary>
        public Task<DevicePageModel> GetSystemStatusPage(int page, int pagesize)
        {
            CalculateTimeShift();
            
            var devices = new List<DeviceModel>();

            // Reads the file directly rather than through GetAnimalPage, so this method does not
            // itself rename or shift the Animal attached to each device.
            var animalFile = DemoFileManager.GetFile<AnimalPageModel>(DemoFileManager.FilenameTemplates.AllAnimals);
            if (animalFile != null)
            {
                foreach (var a in animalFile.Animals)
                {
                    if(string.IsNullOrWhiteSpace(a.DeviceId))
                        continue;
                    
                    // LastSynchonisation uses local DateTime.Now, while the shifted data elsewhere
                    // is aligned with DateTime.UtcNow.
                    var device = new DeviceModel
                    {
                        MacAddress = a.DeviceId,
                        Type = DeviceType.SensOor,
                        Status = DeviceStatus.Active,
                        Animal = a,
                        LastSynchonisation = DateTime.Now
                    };
                    devices.Add(device);
                }
            }

            var result = new DevicePageModel {
                DevicesDto = new DeviceDtoModel
                {
                    Total = devices.Count,
                    Page = page,
                    PageSize = pagesize,
                    Devices = devices
                }
            };
            return Task.FromResult(result);
        }

        /// <summary>
        /// modifiedSince is ignored and no devices are reported as changed. Total, Page and
        /// PageSize keep their default values.
        /// </summary>
        public Task<DevicePageModel> GetModifiedSystemStatusPage(int page, int pagesize, string modifiedSince)
        {
            var result = new DevicePageModel {
                DevicesDto = new DeviceDtoModel
                {
                    Devices = new List<DeviceModel>()
                }
            };
            return Task.FromResult(result);
        }

        /// <summary>
        /// startDate and endDate are not used. Heat, rumination and active points all move by the
        /// same offset, which keeps their spacing relative to one another.
        /// </summary>
        public Task<ActivityV2PageModel> GetAnimalActivity(int animalId, string startDate, string endDate)
        {
            CalculateTimeShift();
            
            var model = DemoFileManager.GetCowFile<ActivityV2PageModel>(DemoFileManager.FilenameTemplates.Activity, animalId);

            // Returning before the offset lookup means a cow without an activity file still gets
            // three empty series.
            if (model == null)
            {
                model = new ActivityV2PageModel
                {
                    Active = new List<DateTimeValue>(),
                    Heat = new List<DateTimeValue>(),
                    Rumination = new List<DateTimeValue>()
                };
                
                return Task.FromResult(model);
            }

            var shift = _timeShifts[animalId];

            foreach (var a in model.Heat)
            {
                a.Time = a.Time + shift;
            }
            
            foreach (var a in model.Rumination)
            {
                a.Time = a.Time + shift;
            }
            
            foreach (var a in model.Active)
            {
                a.Time = a.Time + shift;
            }
            
            return Task.FromResult(model);
        }

        /// <summary>
        /// Because the offset was derived from the newest AnimalTemperatures time, that reading
        /// ends up at the moment of the day's calculation. Group temperatures get the same offset,
        /// so they stay aligned with the cow's curve.
        /// </summary>
        public Task<TemperaturePageModel> GetAnimalTemperature(int animalId, string startDate, string endDate)
        {
            CalculateTimeShift();
            
            var temp = DemoFileManager.GetCowFile<TemperaturePageModel>(DemoFileManager.FilenameTemplates.Temperature, animalId);

            var shift = _timeShifts[animalId];
            
            foreach (var a in temp.AnimalTemperatures)
            {
                a.Time = a.Time + shift;
            }
            
            foreach (var a in temp.GroupTemperatures)
            {
                a.Time = a.Time + shift;
            }
            
            return Task.FromResult(temp);
        }

        /// <summary>
        /// Returns an AnimalModel with default values and loads nothing.
        /// </summary>
        public Task<AnimalModel> GetAnimal(int animalId)
        {
            // Not implemented in MVP1
            return Task.FromResult(new AnimalModel());
        }

        /// <summary>
        /// Day-level behaviour points move by the cow's offset. When the file lookup yields null,
        /// an empty Behaviour list is returned before the offset lookup.
        /// </summary>
        public Task<BehaviourPageModel> GetAnimalBehaviour(int animalId, string startDate, string endDate)
        {
            CalculateTimeShift();
            
            var behaviour = DemoFileManager.GetCowFile<BehaviourPageModel>(DemoFileManager.FilenameTemplates.DayBehaviour, animalId);
            
            if (behaviour == null)
            {
                return Task.FromResult(new BehaviourPageModel { Behaviour  = new List<BehaviourModel>()});
            }

            var shift = _timeShifts[animalId];
            
            foreach (var a in behaviour.Behaviour)
            {
                a.Time = a.Time + shift;
            }
            
            return Task.FromResult(behaviour);
        }

        /// <summary>
        /// Works the same as GetAnimalBehaviour but reads the hourly behaviour template.
        /// </summary>
        public Task<BehaviourPageModel> GetAnimalBehaviourByHour(int animalId, string startDate, string endDate)
        {
            
            CalculateTimeShift();
            
            var behaviour = DemoFileManager.GetCowFile<BehaviourPageModel>(DemoFileManager.FilenameTemplates.HourBehaviour, animalId);
            
            if (behaviour == null)
            {
                return Task.FromResult(new BehaviourPageModel { Behaviour  = new List<BehaviourModel>()});
            }

            var shift = _timeShifts[animalId];
            
            foreach (var a in behaviour.Behaviour)
            {
                a.Time = a.Time + shift;
            }
            
            return Task.FromResult(behaviour);
        }

        /// <summary>
        /// The stored file is a top-level list, so an empty list is returned when it is missing,
        /// and each entry's Timestamp is shifted.
        /// </summary>
        public Task<List<CowTransitionPeriodPageModel>> GetAnimalTransitionPeriod(
            [AliasAs("id")] int animalId,
            string startDate,
            string endDate)
        {
            CalculateTimeShift();
            
            var behaviour = DemoFileManager.GetCowFile<List<CowTransitionPeriodPageModel>>(DemoFileManager.FilenameTemplates.Transitionbehavior, animalId);
            
            if (behaviour == null)
            {
                return Task.FromResult(new List<CowTransitionPeriodPageModel>());
            }

            var shift = _timeShifts[animalId];
            
            foreach (var a in behaviour)
            {
                a.Timestamp = a.Timestamp + shift;
            }
            
            return Task.FromResult(behaviour);
        }

        /// <summary>
        /// Cow and group nutrition share the cow's offset, so both series stay comparable on one
        /// timeline. A missing file gives two empty lists.
        /// </summary>
        public Task<CowNutritionPageModel> GetAnimalNutrition(
            [AliasAs("id")] int animalId,
            string startDate,
            string endDate)
        {
            CalculateTimeShift();
            
            var nutrition = DemoFileManager.GetCowFile<CowNutritionPageModel>(DemoFileManager.FilenameTemplates.NutritionCow, animalId);
            
            if (nutrition == null)
            {
                return Task.FromResult(new CowNutritionPageModel { GroupNutritions = new (), CowNutritions = new ()});
            }

            var timeShift = _timeShifts[animalId];
            
            nutrition.CowNutritions.ForEach(n =>
            {
                n.Timestamp = n.Timestamp + timeShift;
            });
            nutrition.GroupNutritions.ForEach(n =>
            {
                n.Timestamp = n.Timestamp + timeShift;
            });
            
            return Task.FromResult(nutrition);
        }

        /// <summary>
        /// Links nothing; callers get an AnimalModel with default values.
        /// </summary>
        public Task<AnimalModel> LinkCowToSensor(int animalId, string macAddress)
        {
            // Not implemented in MVP1
            return Task.FromResult(new AnimalModel());
        }

        /// <summary>
        /// Unlinks nothing; callers get an AnimalModel with default values.
        /// </summary>
        public Task<AnimalModel> DelinkCow(int animalId)
        {
            // Not implemented in MVP1
            return Task.FromResult(new AnimalModel());
        }


        /// <summary>
        /// Echoes the posted settings back unchanged.
        /// </summary>
        public Task<NotificationSettingsDto> PostNotificationSettings(NotificationSettingsDto body)
        {
            // Not implemented in MVP1
            return Task.FromResult(body);
        }

        /// <summary>
        /// The body is returned inside a task typed only as Task, so callers observe completion and
        /// nothing more.
        /// </summary>
        public Task PutNotificationSettings(string installationId, NotificationSettingsDto body)
        {
            // Not implemented in MVP1
            return Task.FromResult(body);
        }

        public Task DeleteNotificationSettings(string installationId)
        {
            // Not implemented in MVP1
            return Task.CompletedTask;
        }

        /// <summary>
        /// Group nutrition is keyed by group rather than animal, so it computes its own offset on
        /// each call from the newest overview time instead of using _timeShifts. Example: if the
        /// newest hourly entry is 30 days 5 hours old, every entry moves forward by that amount,
        /// and the hourly spacing is kept.
        /// </summary>
        public Task<NutritionPageModel> GetNutritionByHour(long groupId, string startDate, string endDate)
        {
            // Keeps _timeShifts current for the other methods, though this method does not read
            // it.
            CalculateTimeShift();
            
            var model = DemoFileManager.GetGroupFile<NutritionPageModel>(DemoFileManager.FilenameTemplates.NutritionGroupOverviewHour, groupId);
            var latestDate = model.Overview.Max(n => n.Time);
            
            var shift = DateTime.UtcNow - latestDate;
            
            foreach (var groupOverview in model.Overview)
            {
                groupOverview.Time = groupOverview.Time + shift;
            }
            
            return Task.FromResult(model);
        }

        /// <summary>
        /// Daily counterpart of GetNutritionByHour, with the same per-call offset taken from the
        /// newest daily entry.
        /// </summary>
        public Task<NutritionPageModel> GetNutritionByDay(long groupId, string startDate, string endDate)
        {
            CalculateTimeShift();
            
            var model = DemoFileManager.GetGroupFile<NutritionPageModel>(DemoFileManager.FilenameTemplates.NutritionGroupOverviewDay, groupId);
            var latestDate = model.Overview.Max(n => n.Time);
            
            var timeShift = DateTime.UtcNow - latestDate;
            
            model.Overview.ForEach(n =>
            {
                n.Time = n.Time + timeShift;
            });

            return Task.FromResult(model);
        }

        /// <summary>
        /// Returns an empty event list for any group.
        /// </summary>
        public Task<GroupEventsPageModel> GetGroupEvents(long groupId, string startDate, string endDate)
        {
            var result = new GroupEventsPageModel
            {
                GroupEvents = new List<GroupEventModel>
                {
                }
            };
            
            return Task.FromResult(result);
        }

        /// <summary>
        /// Each event Date moves by the cow's offset, so events line up with that cow's series.
        /// </summary>
        public Task<CowEventsPageModel> GetAnimalEvents(long animalId, string startDate, string endDate)
        {
            CalculateTimeShift();
            
            var cowEvents = DemoFileManager.GetCowFile<CowEventsPageModel>(DemoFileManager.FilenameTemplates.Events, animalId);
            
            var timeShift = _timeShifts[animalId];
            
            foreach (var cowEvent in cowEvents.CowEvents)
            {
                cowEvent.Date = cowEvent.Date + timeShift;
            }

            return Task.FromResult(cowEvents);
        }

        /// <summary>
        /// Returns an empty event list for any animal.
        /// </summary>
        public Task<GroupEventsPageModel> GetAnimalGroupEvents(long animalId, string startDate, string endDate)
        {
            var result = new GroupEventsPageModel
            {
                GroupEvents = new List<GroupEventModel>
                {
                }
            };
            
            return Task.FromResult(result);
        }

        /// <summary>
        /// Picks the stored file by event name rather than by animal or group.
        /// </summary>
        public Task<BehaviorAroundEventPageModel> GetBehaviorAroundEvent(string eventName, string startDate, string endDate)
        {
            CalculateTimeShift();
            
            var behaviorAroundEventPageModel = DemoFileManager.GetEventTypeFile<BehaviorAroundEventPageModel>(DemoFileManager.FilenameTemplates.NutritionBehaviourAroundEvent, eventName);
            
            // Not timeshift needed

            return Task.FromResult(behaviorAroundEventPageModel);
        }

        /// <summary>
        /// Returns a fixed list of eight groups with hard-coded ids and server names; no file is
        /// read.
        /// </summary>
        public Task<List<GroupModel>> GetGroups()
        {
            var result = new GroupModel[]
            {
                new() { Id = 31213, ServerName = "dry"},
                new() { Id = 31215, ServerName = "young stock"},
                new() { Id = 62364, ServerName = "lactating cows" },
                new() { Id = 62366, ServerName = "lactation 1" },
                new() { Id = 62367, ServerName = "lactation 2" },
                new() { Id = 62368, ServerName = "lactation 3" },
                new() { Id = 62369, ServerName = "lactation 4" },
                new() { Id = 62370, ServerName = "lactation 5 or higher" },
            }.ToList();
            
            
            
            
            return Task.FromResult(result);
        }

        /// <summary>
        /// Derives groups from the distinct non-null Group values of the animals, using each id as
        /// its own name. Example: groups 3, 3, 7 and null give two groups, "3" and "7", both
        /// selected.
        /// </summary>
        public Task<PhysicalGroupPageModel> GetPhysicalGroups()
        {
            CalculateTimeShift();
            
            // The page size of 500 has no effect, since GetAnimalPage returns every animal.
            var animals = GetAnimalPage(1, 500).Result;
            
            var physicalGroupIds = animals
                .Animals
                .Where(a => a.Group != null)
                .Select(a => a.Group.GetValueOrDefault())
                .Distinct()
                .ToList();

            var groups = physicalGroupIds.Select(g => 
                new PhysicalGroupModel
                {
                    Id = g,
                    Name = g.ToString(),
                    IsSelected = true
                }).ToList();
            
            var result = new PhysicalGroupPageModel
            {
                Groups = groups
            };
            
            return Task.FromResult(result);
        }

        /// <summary>
        /// Returns the stored settings as loaded, with no offset step because no timestamps are
        /// touched.
        /// </summary>
        public Task<SettingsPageModel> GetSettings()
        {
            SettingsPageModel settings = DemoFileManager.GetFile<SettingsPageModel>(DemoFileManager.FilenameTemplates.Settings);
            return Task.FromResult(settings);
        }

        public Task<IList<FmcCommandModel>> GetFindMyCowCommandsBetweenDates(string activeAfter, string activeBefore)
        {
            return Task.FromResult((IList<FmcCommandModel>)new List<FmcCommandModel>()); // Not implemented in MVP1
        }

        public Task PostNewFindMyCowCommands(IList<FmcNewCommandModel> newCommands)
        {
            return Task.CompletedTask; // Not implemented in MVP1
        }

        public Task PostNewFindMyCowCommandEvents(IList<FmcCommandActionLogModel> events)
        {
            return Task.CompletedTask;  // Not implemented in MVP1
        }

        /// <summary>
        /// Returns a reason object with default values; the reason text is not kept.
        /// </summary>
        public Task<FmcReasonDto> CreateFindMyCowCommandReason(string reason)
        {
            return Task.FromResult(new FmcReasonDto());  // Not implemented in MVP1
        }

        public Task<IList<FmcReasonDto>> GetFindMyCowCommandReasons()
        {
            return Task.FromResult((IList<FmcReasonDto>)new List<FmcReasonDto>()); // Not implemented in MVP1
        }

        public Task DeleteFindMyCowCommandReason(long id)
        {
            return Task.CompletedTask;  // Not implemented in MVP1
        }

        /// <summary>
        /// Generates five devices with ids 1 to 5. Each MAC is the template with its lowercase x
        /// replaced by the index, so device 4's MAC ends in "12344". Total is 5, and Page and
        /// PageSize echo the arguments.
        /// </summary>
        public Task<LinkableDevicesDto> GetLinkableDevicesPage(int page, int pagesize)
        {
            CalculateTimeShift();
            
            var devices = new List<LinkableDeviceDto>();

            var exampleMacAddress = "AO000ABBEA01234x";
            for (var i = 1; i <= 5; i++)
            {
                devices.Add(new LinkableDeviceDto
                {
                    Id = i,
                    MacAddress = exampleMacAddress.Replace("x", $"{i}")
                });
            }
            
            var result = new LinkableDevicesDto(){
                Page = page,
                PageSize = pagesize,
                LinkableDevices = devices,
                Total = devices.Count
            };
            
            return Task.FromResult(result);
        }

        /// <summary>
        /// Filters the generated list by MAC substring, which is case-sensitive. Example: "3"
        /// matches all five devices, since the shared part of the template contains a 3, while "x"
        /// matches none because it was replaced.
        /// </summary>
        public Task<LinkableDevicesDto> GetLinkableDevicesPage(string filter, int page, int pagesize)
        {
            // Just filter result of full list
            CalculateTimeShift();
            
            var result = GetLinkableDevicesPage(page, pagesize).Result;
            // LinkableDevices now holds a deferred Where, so it is re-evaluated each time it is
            // enumerated. Count() below enumerates it once to set Total.
            result.LinkableDevices = result.LinkableDevices.Where(d => d.MacAddress.Contains(filter));
            result.Total = result.LinkableDevices.Count();

            return Task.FromResult(result);
        }

        /// <summary>
        /// A new HttpResponseMessage has status 200 OK, so callers that check for success see
        /// success.
        /// </summary>
        public Task<HttpResponseMessage> AcknowledgeNotifications(string installationId, NotificationsList ids)
        {
            return Task.FromResult(new HttpResponseMessage()); // Not implemented in MVP1
        }

        /// <summary>
        /// Returns an EndOfLifeDto with default values whatever the language.
        /// </summary>
        public Task<EndOfLifeDto> GetEndOfLifeStatus(string language)
        {
            return Task.FromResult(new EndOfLifeDto()); // Not implemented in MVP1
        }
    }
}
