// Part of the stand-in for the BradaRio web API: the seed data (seed.json) and the in-memory state
// built from it. Times in the seed are "...Ago" numbers counted back from the server's start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace BradaRioApi
{
    public class Seed
    {
        public List<Account> Accounts = new();
        public Dictionary<string, Role> Roles = new();
        public List<Company> Companies = new();
        public List<Group> Groups = new();
        public List<Animal> Animals = new();
        public List<Device> Devices = new();
        public List<GroupAlert> GroupAlerts = new();
        public List<ActionAlert> ActionAlerts = new();
        public List<GroupEvent> GroupEvents = new();
        public List<Reason> Reasons = new();
        public List<Command> Commands = new();
        public List<SettingsCategory> Settings = new();
        public EndOfLife EndOfLife = new();
        public Dictionary<string, System.Text.Json.Nodes.JsonObject> Installations = new();
        public Dictionary<string, HashSet<long>> Acknowledged = new();

        public static DateTime Start;

        public static DateTime? Ago(double? days) => days == null ? null : Start.AddDays(-days.Value);
        public static DateTime? HoursAgo(double? hours) => hours == null ? null : Start.AddHours(-hours.Value);
        public static readonly DateTime Forever = DateTime.SpecifyKind(DateTime.MaxValue, DateTimeKind.Utc);
        public static DateTime Now => new DateTime(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc);

        public static Seed Load(string path)
        {
            Start = Now;
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true });
            foreach (var a in seed.Animals)
            {
                a.Modified = HoursAgo(a.ModifiedHoursAgo).Value;
                var company = seed.Companies.First(c => c.Identifier == a.Company);
                if (a.Device != null && !seed.Devices.Any(d => d.Mac == a.Device))
                {
                    seed.Devices.Add(new Device { Company = a.Company, Mac = a.Device, Type = "SensOor", Version = "2.14", Parent = company.SensorParent, SyncHoursAgo = 0.2 });
                }
            }
            foreach (var d in seed.Devices)
            {
                d.Modified = HoursAgo(d.ModifiedHoursAgo).Value;
            }
            foreach (var aa in seed.ActionAlerts)
            {
                var animal = seed.Animals.First(a => a.Id == aa.Animal);
                aa.AlertId = aa.Type == "Heat" ? animal.HeatAlertId : aa.Type == "TransitionAlert" ? animal.TransitionAlertId : animal.HealthAlertId;
                aa.Created = HoursAgo(aa.HoursAgo).Value;
                aa.SnoozeEnd = aa.Action == "Delete" ? Forever : aa.SnoozeHours == null ? null : aa.Created.AddHours(aa.SnoozeHours.Value);
            }
            foreach (var c in seed.Commands)
            {
                c.StartAt = HoursAgo(c.StartHoursAgo);
                c.ConfirmedAt = HoursAgo(c.ConfirmedHoursAgo);
            }
            return seed;
        }
    }

    public class Account
    {
        public string Email, Name, Role;
        public long UserId;
        public List<string> Companies = new();
    }

    public class Role
    {
        public List<string> Permissions = new(), Modules = new();
    }

    public class Company
    {
        public string Identifier, Ubn, Name, Address, PostalCode, City, State, Country, PanId, CowDataSource, SensorParent;
        public double CowDataHoursAgo;
    }

    public class Group
    {
        public string Company, Name;
        public long Id;
        public bool Bio;

        // Biological groups hold the animals their name says; physical groups those placed in them.
        public bool Holds(Animal a)
        {
            if (!Bio) return a.Group == Id;
            var name = Name.ToLowerInvariant();
            return name switch
            {
                "dry" => a.Bio == "D",
                "young stock" => a.Bio == "J",
                "lactating cows" => a.Bio == "M",
                "lactation 5 or higher" => a.Bio == "M" && a.Lact >= 5,
                _ => name.StartsWith("lactation ") && a.Bio == "M" && a.Lact.ToString() == name.Substring(10)
            };
        }
    }

    public class AlertSeed
    {
        public double HoursAgo, Value, Max;
        public string Level;
        public int Duration;
        public bool TempWarning, GroupChange, V2;
    }

    public class TransitionSeed
    {
        public double HoursAgo;
        public float Days;
    }

    public class Animal
    {
        public string Company, Name, Reg, Bio, Gender = "F", Status = "Actief", Fertility = "None", Insights, Device, Sire;
        public int Id, Nr, Lact, Inseminations;
        public long? Group;
        public double? CalvedDaysAgo, PregnantDaysAgo, InseminatedDaysAgo, HeatDaysAgo, DryOffDaysAgo, BornDaysAgo;
        public double ModifiedHoursAgo = 72;
        public AlertSeed Heat, Health;
        public TransitionSeed Transition;
        public DateTime Modified;

        public bool Active => Status == "Actief";
        public long HeatAlertId => Id * 10L + 1;
        public long HealthAlertId => Id * 10L + 2;
        public long TransitionAlertId => Id * 10L + 3;
    }

    public class Device
    {
        public string Company, Mac, Type, Name, Parent, Version;
        public double? SyncHoursAgo;
        public bool Failure, Removed;
        public double ModifiedHoursAgo = 72;
        public DateTime Modified;

        public bool IsSensor => Type == "SensOor";

        // A device that is up keeps syncing, so its last sync is counted back from the request.
        public DateTime? LastSync => SyncHoursAgo == null ? null : Seed.Now.AddHours(-SyncHoursAgo.Value);
        public string SyncStatus => SyncHoursAgo == null ? "None" : SyncHoursAgo < 1 ? "Ok" : SyncHoursAgo < 24 ? "Latency" : "NoCommunication";
    }

    public class GroupAlert
    {
        public string Company, Type, Level;
        public long Id, Group;
        public double HoursAgo;
        public int Chewing, Duration;
    }

    public class ActionAlert
    {
        public string Company, Type, Action, Remark;
        public int Animal;
        public long AlertId, ByUser;
        public double HoursAgo;
        public double? SnoozeHours;
        public bool? ValidAlert;
        public DateTime Created;
        public DateTime? SnoozeEnd;
    }

    public class GroupEvent
    {
        public string Company, Event;
        public long Group;
        public double DaysAgo;
    }

    public class Reason
    {
        public string Company, Text;
        public long Id;
    }

    public class Command
    {
        public string Company, Mac, Reason, Error;
        public int Id, Duration;
        public double StartHoursAgo;
        public double? ConfirmedHoursAgo;
        public DateTime? StartAt, ConfirmedAt;
    }

    public class SettingsCategory
    {
        public string Name;
        public List<SettingSeed> Settings = new();
    }

    public class SettingSeed
    {
        public string Type, StringValue;
        public double Value;
    }

    public class EndOfLife
    {
        public bool Nearby, Reached;
        public string AndroidStoreUrl, AppleStoreUrl;
        public Dictionary<string, string> Messages = new();
    }
}
