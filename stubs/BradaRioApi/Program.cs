// Stand-in for the BradaRio web API, the server behind IIBradaRioService (002_BradaRio): every endpoint
// of that interface under /bradario.api and the maintenance page /index.html, over plain HTTP on
// 127.0.0.1, answered from in-memory data loaded from seed.json (Seed.cs); beside it the demo-access
// form under /demo-access (DemoAccess.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace BradaRioApi
{
    public class ActionIn
    {
        public long AlertId;
        public string AlertType, Action, Remark;
        public DateTime? SnoozeEnd;
        public bool? ValidAlert;
    }

    public class CommandIn
    {
        public string MacAddress, Reason;
        public DateTime StartAt;
        public int Duration;
    }

    public class LogIn
    {
        public int CommandId;
        public string Action;
        public DateTime TimeStamp;
    }

    public class AckIn
    {
        public long[] Notifications;
    }

    public static class Program
    {
        static Seed Db;

        // The calls whose Headers attribute names Api-Version 2; every other call sends 1.
        static readonly Regex Version2 = new(@"^(GET /private/(animals|security|transitionAlerts|animals/\d+/behaviour/activity)|(POST|PUT) /private/notificationsettings(/[^/]+)?)$", RegexOptions.IgnoreCase);

        public static void Main(string[] args) => Build(args).Run();

        // Tests may start the server in-process: Build(args).StartAsync().
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            // From the environment, or an argument (--BRADARIO_API_PORT=0: any free port, read from Urls once started).
            var port = builder.Configuration["BRADARIO_API_PORT"] ?? "5080";
            var maintenance = Environment.GetEnvironmentVariable("BRADARIO_API_MAINTENANCE") == "1";
            Db = Seed.Load(Environment.GetEnvironmentVariable("BRADARIO_API_SEED") ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));

            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.IncludeFields = true;
            });
            var app = builder.Build();
            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"BradaRio API stand-in listening on http://127.0.0.1:{port}/bradario.api{(maintenance ? " (in maintenance)" : "")}"));
            app.UsePathBase("/bradario.api");
            DemoAccess.Map(app);

            var gate = new SemaphoreSlim(1);
            app.Use(async (h, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    if (h.Request.Path == "/index.html")
                    {
                        h.Response.StatusCode = maintenance ? 200 : 404;
                        if (maintenance) await h.Response.WriteAsync("<html><body><h1>BradaRio is in maintenance</h1></body></html>");
                    }
                    else if (maintenance)
                    {
                        h.Response.StatusCode = 503;
                    }
                    else if (Admit(h))
                    {
                        await next();
                    }
                }
                finally
                {
                    gate.Release();
                }
                Console.WriteLine($"{h.Request.Method} {h.Request.PathBase}{h.Request.Path}{h.Request.QueryString} -> {h.Response.StatusCode} {Acc(h)?.Email}");
            });

            app.MapGet("/private/companies", (HttpContext h) =>
            {
                var list = Db.Companies.Where(c => Acc(h).Companies.Contains(c.Identifier)).Select(c => new
                {
                    identifier = c.Identifier, ubn = c.Ubn, name = c.Name, address = c.Address, postalCode = c.PostalCode,
                    city = c.City, state = c.State, country = c.Country, panId = c.PanId
                }).ToList();
                return Results.Ok(new { total = list.Count, companies = list });
            });

            app.MapGet("/private/animals", (HttpContext h, int page, int pagesize, string modifiedSince) =>
                Since(modifiedSince, out var since)
                    ? Results.Ok(Page(Herd(h).Where(a => a.Modified > since).OrderBy(a => a.Id), page, pagesize, "animals", AnimalJson))
                    : Results.BadRequest());

            app.MapGet("/animals/{id}", (HttpContext h, int id) =>
                Herd(h).FirstOrDefault(a => a.Id == id) is { } a ? Results.Ok(AnimalJson(a)) : Results.NotFound());

            app.MapGet("/private/animals/linked", (HttpContext h, string filter, int page, int pagesize, bool showAnimalName) =>
            {
                var f = filter?.Trim() ?? "";
                var list = Herd(h).Where(a => a.Active && a.Device != null)
                    .Where(a => a.Nr.ToString().Contains(f) || a.Device.Contains(f, StringComparison.OrdinalIgnoreCase) || (a.Reg ?? "").Contains(f, StringComparison.OrdinalIgnoreCase)
                                || showAnimalName && (a.Name ?? "").Contains(f, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(a => showAnimalName ? a.Name : null).ThenBy(a => a.Nr);
                return Results.Ok(Page(list, page, pagesize, "linkedAnimals", a => new
                {
                    id = a.Id, animalNr = a.Nr, animalName = a.Name, animalStatus = 1, regNr = a.Reg, macAddress = a.Device
                }));
            });

            app.MapPost("/private/animals/{id}/linking/{mac}", (HttpContext h, int id, string mac) =>
            {
                var a = Herd(h).FirstOrDefault(x => x.Id == id && x.Active);
                var d = Db.Devices.FirstOrDefault(x => x.Company == Co(h) && x.IsSensor && !x.Removed && x.Mac.Equals(mac, StringComparison.OrdinalIgnoreCase));
                if (a == null || d == null) return Results.NotFound();
                var other = Herd(h).FirstOrDefault(x => x.Active && x.Device == d.Mac && x != a);
                if (other != null) return Invalid("macAddress", $"Sensor {d.Mac} is linked to animal {other.Nr}", "SensorAlreadyLinked");
                Touch(h, a.Device);
                a.Device = d.Mac;
                a.Modified = d.Modified = Seed.Now;
                return Results.Ok(AnimalJson(a));
            });

            app.MapPost("/private/animals/{id}/delinking", (HttpContext h, int id) =>
            {
                var a = Herd(h).FirstOrDefault(x => x.Id == id && x.Active);
                if (a == null) return Results.NotFound();
                if (a.Device == null) return Invalid("id", $"Animal {a.Nr} has no sensor", "AnimalNotLinked");
                Touch(h, a.Device);
                a.Device = null;
                a.Modified = Seed.Now;
                return Results.Ok(AnimalJson(a));
            });

            app.MapGet("/private/security", (HttpContext h) =>
            {
                var role = Db.Roles[Acc(h).Role];
                return Results.Ok(new { permissions = role.Permissions, modules = role.Modules });
            });

            app.MapGet("/private/alerts", (HttpContext h, int page, int pagesize) =>
            {
                var result = Page(Herd(h).Where(a => a.Active && (a.Heat != null || a.Health != null)).OrderBy(a => a.Id), page, pagesize, "alerts", AlertJson);
                result["expirationPeriod"] = (int)Setting("ExpirationPeriod", 24);
                return Results.Ok(result);
            });

            app.MapGet("/private/transitionAlerts", (HttpContext h, int page, int pagesize) =>
                Results.Ok(Page(Herd(h).Where(a => a.Active && a.Transition != null).OrderBy(a => a.Id), page, pagesize, "transitionAlerts", a => new Dictionary<string, object>
                {
                    ["animalId"] = a.Id, ["Id"] = a.TransitionAlertId, ["transitionAlertDays"] = a.Transition.Days, ["lastAlertDate"] = Seed.HoursAgo(a.Transition.HoursAgo)
                })));

            app.MapGet("/private/groupAlerts", (HttpContext h, int page, int pagesize) =>
                Results.Ok(Page(Db.GroupAlerts.Where(g => g.Company == Co(h)).OrderBy(g => g.Id), page, pagesize, "groupAlerts", g => new
                {
                    id = g.Id, groupId = g.Group, lastAlertDate = Seed.HoursAgo(g.HoursAgo), animalCount = Members(h, GroupsOf(h).FirstOrDefault(x => x.Id == g.Group)).Count,
                    chewingMinutes = g.Chewing, alertType = g.Type, level = g.Level, duration = g.Duration
                })));

            app.MapGet("/private/actionAlerts", (HttpContext h, int page, int pagesize) =>
                Results.Ok(Page(Db.ActionAlerts.Where(x => x.Company == Co(h)).OrderBy(x => x.Created), page, pagesize, "actionAlerts", x => new
                {
                    alertId = x.AlertId, alertType = x.Type, action = x.Action, remark = x.Remark, dateCreated = x.Created,
                    byUserCreatedId = x.ByUser, snoozeEnd = x.SnoozeEnd, validAlert = x.ValidAlert
                })));

            app.MapPost("/private/actionAlerts", (HttpContext h, List<ActionIn> body) =>
            {
                foreach (var x in body)
                {
                    var aa = Db.ActionAlerts.FirstOrDefault(y => y.Company == Co(h) && y.AlertId == x.AlertId && y.Type == x.AlertType);
                    if (aa == null) Db.ActionAlerts.Add(aa = new ActionAlert { Company = Co(h), AlertId = x.AlertId, Type = x.AlertType });
                    aa.Action = x.Action;
                    aa.Remark = x.Remark;
                    aa.SnoozeEnd = x.SnoozeEnd;
                    aa.ValidAlert = x.ValidAlert;
                    aa.Created = Seed.Now;
                    aa.ByUser = Acc(h).UserId;
                }
                return Results.Ok();
            });

            app.MapGet("/private/systemstatus", (HttpContext h, int page, int pagesize, string modifiedSince) =>
            {
                if (!Since(modifiedSince, out var since)) return Results.BadRequest();
                var company = Db.Companies.First(c => c.Identifier == Co(h));
                var devices = Db.Devices.Where(d => d.Company == Co(h));
                return Results.Ok(new
                {
                    lastCommunication = devices.Where(d => d.Type == "PC").Max(d => d.LastSync),
                    cowDataDate = Seed.HoursAgo(company.CowDataHoursAgo),
                    cowDataSource = company.CowDataSource,
                    devicesDto = Page(devices.Where(d => d.Modified > since).OrderBy(d => d.Mac), page, pagesize, "devices", d => new
                    {
                        macAddress = d.Mac, type = d.Type, softwareVersion = d.Version, lastSynchonisation = d.LastSync, parentMacAddress = d.Parent,
                        name = d.Name, status = d.Removed ? "Removed" : "Active", dateModified = d.Modified, hasFailure = d.Failure, syncStatus = d.SyncStatus
                    })
                });
            });

            app.MapGet("/private/devices/linkable", (HttpContext h, string filter, int page, int pagesize) =>
            {
                var linked = Herd(h).Where(a => a.Active && a.Device != null).Select(a => a.Device).ToHashSet();
                var list = Db.Devices.Where(d => d.Company == Co(h) && d.IsSensor && !d.Removed && !linked.Contains(d.Mac) && d.Mac.Contains(filter?.Trim() ?? "", StringComparison.OrdinalIgnoreCase)).OrderBy(d => d.Mac);
                return Results.Ok(Page(list, page, pagesize, "linkableDevices", d => new
                {
                    id = Convert.ToInt64(d.Mac, 16), macAddress = d.Mac, needsWarning = d.SyncStatus != "Ok", hasFailure = d.Failure
                }));
            });

            MapAnimalSeries(app, "/private/animals/{id}/behaviour/activity", (a, from, to) =>
            {
                var hours = Steps(a, from, to, 1);
                var active = hours.Select(t => Point(t, Math.Max(0, 14 + 22 * Diurnal(t) + 8 * Noise(a.Id, t, 1) + 25 * Bump(t, HeatTime(a), 10) - 10 * Sick(a, t)))).ToList();
                var heat = hours.Select(t => Point(t, 0.5 + 1.5 * Noise(a.Id, t, 2) + 9 * Bump(t, HeatTime(a), 10))).ToList();
                var rumination = hours.Select(t => Point(t, 0.45 + 0.15 * (Noise(a.Id, t, 3) - 0.5) - 0.1 * Diurnal(t) - 0.3 * Sick(a, t))).ToList();
                return new { totalActive = active.Count, totalHeat = heat.Count, totalRuminating = rumination.Count, active, heat, rumination };
            });

            MapAnimalSeries(app, "/private/animals/{id}/temperatures", (a, from, to) =>
            {
                var hours = Steps(a, from, to, 1);
                var animal = hours.Select(t => Point(t, 38.6 + 0.25 * (Noise(a.Id, t, 4) - 0.5) + 0.2 * Diurnal(t) + (a.Health?.TempWarning == true ? 1.5 * Sick(a, t) : 0))).ToList();
                var group = hours.Select(t => Point(t, 38.7 + 0.15 * Diurnal(t))).ToList();
                return new { totalAnimalTemperatures = animal.Count, totalGroupTemperatures = group.Count, animalTemperatures = animal, groupTemperatures = group };
            });

            MapAnimalSeries(app, "/private/animals/{id}/transitionbehavior", (a, from, to) =>
            {
                var calved = Seed.Ago(a.CalvedDaysAgo);
                var calving = calved > Seed.Now.AddDays(-60) ? calved : Seed.Ago(a.PregnantDaysAgo)?.AddDays(280);
                return Enumerable.Range(-21, 43).Select(d => (d, t: calving?.AddDays(d)))
                    .Where(p => a.Device != null && p.t >= from && p.t <= to && p.t <= Seed.Now)
                    .Select(p => new
                    {
                        timestamp = p.t, daysAfterEvent = p.d, chewingCow = Math.Round((560 - 140 * Math.Exp(-Math.Abs(p.d) / 4.0) + 40 * (Noise(a.Id, p.t.Value, 5) - 0.5)) / 60, 2),
                        chewingGroup = Math.Round((570 - 110 * Math.Exp(-Math.Abs(p.d) / 5.0)) / 60, 2), chewingSD = 0.75
                    }).ToList();
            });

            MapAnimalSeries(app, "/private/animals/{id}/nutrition", (a, from, to) =>
            {
                var days = Steps(a, from, to, 24);
                var group = Db.Groups.FirstOrDefault(g => g.Company == a.Company && g.Id == a.Group);
                var members = Db.Animals.Count(x => x.Company == a.Company && x.Active && group?.Holds(x) == true);
                return new
                {
                    cowNutritions = days.Select(t => new { timestamp = t, chewing = (int)Chewing(a, t), total = 1440 }).ToList(),
                    groupId = a.Group,
                    groupNutritions = days.Where(_ => group != null).Select(t => new { timestamp = t, animalCount = members, chewing = 800 + (int)(30 * Noise(group.Id, t, 6)), chewingSD = 60, total = 1440 }).ToList()
                };
            });

            MapAnimalSeries(app, "/private/animals/{id}/behaviour/day", (a, from, to) => BehaviourPage(a, Steps(a, from, to, 24), 12));
            MapAnimalSeries(app, "/private/animals/{id}/behaviour/hour", (a, from, to) => BehaviourPage(a, Steps(a, from, to, 1), 0));
            MapAnimalSeries(app, "/private/animals/{id}/events", (a, from, to) =>
            {
                var events = new List<(DateTime? Date, string Name, string Result, string Sire)>
                {
                    (Seed.Ago(a.BornDaysAgo), "Birth", null, null),
                    (Seed.Ago(a.HeatDaysAgo), "Heat", null, null),
                    (Seed.Ago(a.InseminatedDaysAgo), "Mating", null, a.Sire),
                    (Seed.Ago(a.PregnantDaysAgo > 35 ? a.PregnantDaysAgo - 35 : null), "PregnancyTest", "Positive", null),
                    (Seed.Ago(a.DryOffDaysAgo), "DryOff", null, null),
                };
                for (var k = 0; a.CalvedDaysAgo != null && k < a.Lact; k++) events.Add((Seed.Ago(a.CalvedDaysAgo + 385 * k), "Calving", null, null));
                var list = events.Where(e => e.Date >= from && e.Date <= to).OrderByDescending(e => e.Date)
                    .Select(e => new { date = e.Date, name = e.Name, result = e.Result, remark = (string)null, sireName = e.Sire }).ToList();
                return new { total = list.Count, cowEvents = list };
            });
            MapAnimalSeries(app, "/private/animals/{id}/groupEvents", (a, from, to) => GroupEvents(a.Company, a.Group, from, to));

            MapGroupSeries(app, "/private/groups/{id}/events", (h, g, from, to) => GroupEvents(Co(h), g.Id, from, to));
            MapGroupSeries(app, "/private/nutrition/groupOverview/{id}/hour", (h, g, from, to) => GroupNutrition(h, g, from, to, 1));
            MapGroupSeries(app, "/private/nutrition/groupOverview/{id}/day", (h, g, from, to) => GroupNutrition(h, g, from, to, 24));

            app.MapGet("/private/nutrition/behaviorAroundEvent/{eventName}", (HttpContext h, string eventName, string startDate, string endDate) =>
            {
                if (!Range(startDate, endDate, out var from, out var to)) return Results.BadRequest();
                var dates = Herd(h).Where(a => a.Active && a.Device != null)
                    .Select(a => eventName == "Calving" ? Seed.Ago(a.CalvedDaysAgo) : eventName == "DryOff" ? Seed.Ago(a.DryOffDaysAgo) : null)
                    .Where(d => d >= from && d <= to).Select(d => d.Value).ToList();
                var list = Enumerable.Range(-21, 43).Where(d => dates.Any(e => e.AddDays(d) <= Seed.Now)).Select(d =>
                {
                    var dip = Math.Exp(-Math.Abs(d) / 4.0);
                    return new
                    {
                        daysAfterEvent = d, ruminating = Math.Round(8 - 2.5 * dip, 2), eating = Math.Round(4.5 - 1.5 * dip, 2), notActive = Math.Round(9 + 1.5 * dip, 2),
                        active = Math.Round(2.2 + dip, 2), highActive = Math.Round(0.3 + 0.5 * dip, 2), feedfactor = Math.Round(1 - 0.2 * dip, 2)
                    };
                }).ToList();
                return Results.Ok(new { total = list.Count, behaviorsAroundEvent = list });
            });

            app.MapPost("/private/notificationsettings", (JsonObject body) =>
            {
                if (string.IsNullOrWhiteSpace((string)body["installationId"])) body["installationId"] = Guid.NewGuid().ToString();
                Db.Installations[(string)body["installationId"]] = body;
                return Results.Ok(body);
            });

            app.MapPut("/private/notificationsettings/{id}", (string id, JsonObject body) =>
            {
                if (!Db.Installations.ContainsKey(id)) return Results.NotFound();
                body["installationId"] = id;
                Db.Installations[id] = body;
                return Results.NoContent();
            });

            app.MapDelete("/private/notificationsettings/{id}", (string id) => Db.Installations.Remove(id) ? Results.NoContent() : Results.NotFound());

            app.MapPost("/private/acknowledgenotifications/{id}", (string id, AckIn body) =>
            {
                if (!Db.Installations.ContainsKey(id)) return Results.NotFound();
                if (!Db.Acknowledged.ContainsKey(id)) Db.Acknowledged[id] = new HashSet<long>();
                Db.Acknowledged[id].UnionWith(body?.Notifications ?? Array.Empty<long>());
                return Results.Ok(new { acknowledged = Db.Acknowledged[id].Count });
            });

            app.MapGet("/private/groups", (HttpContext h) => Results.Ok(GroupsOf(h).Select(g => new { id = g.Id, name = g.Name })));

            app.MapGet("/groups", (HttpContext h) =>
            {
                var list = GroupsOf(h).Where(g => !g.Bio).Select(g => new { id = g.Id, name = g.Name }).ToList();
                return Results.Ok(new { total = list.Count, groups = list });
            });

            app.MapGet("/private/settings", () => Results.Ok(new
            {
                total = Db.Settings.Count,
                categories = Db.Settings.Select(c => new
                {
                    name = c.Name, total = c.Settings.Count, settings = c.Settings.Select(s => new { type = s.Type, value = s.Value, stringValue = s.StringValue })
                })
            }));

            app.MapGet("/private/fmc/commands/betweenDates", (HttpContext h, string activeAfter, string activeBefore) =>
            {
                if (!Range(activeAfter, activeBefore, out var after, out var before)) return Results.BadRequest();
                return Results.Ok(Db.Commands.Where(c => c.Company == Co(h) && c.StartAt <= before && c.StartAt.Value.AddMinutes(c.Duration) >= after).Select(c => new
                {
                    commandId = c.Id, macAddress = c.Mac, startAt = c.StartAt, duration = c.Duration, confirmedAt = c.ConfirmedAt, error = c.Error, reason = c.Reason
                }));
            });

            app.MapPost("/private/fmc/commands", (HttpContext h, List<CommandIn> body) =>
            {
                foreach (var x in body)
                {
                    var known = Db.Devices.Any(d => d.Company == Co(h) && d.IsSensor && !d.Removed && d.Mac == x.MacAddress);
                    Db.Commands.Add(new Command
                    {
                        Company = Co(h), Id = Db.Commands.Select(c => c.Id).DefaultIfEmpty().Max() + 1, Mac = x.MacAddress, Reason = x.Reason, Duration = x.Duration,
                        StartAt = DateTime.SpecifyKind(x.StartAt, x.StartAt.Kind == DateTimeKind.Local ? DateTimeKind.Local : DateTimeKind.Utc).ToUniversalTime(),
                        Error = known ? null : "Unknown sensor"
                    });
                }
                return Results.Ok();
            });

            app.MapPost("/private/fmc/actionlog", (HttpContext h, List<LogIn> body) =>
            {
                foreach (var x in body)
                {
                    var c = Db.Commands.FirstOrDefault(c => c.Company == Co(h) && c.Id == x.CommandId);
                    if (c != null) c.ConfirmedAt = x.Action == "Undo" ? null : c.ConfirmedAt ?? x.TimeStamp.ToUniversalTime();
                }
                return Results.Ok();
            });

            app.MapGet("/private/fmc/reasons", (HttpContext h) => Results.Ok(Db.Reasons.Where(r => r.Company == Co(h)).Select(r => new { id = r.Id, reason = r.Text })));

            app.MapPost("/private/fmc/reasons", (HttpContext h, string reason) =>
            {
                if (string.IsNullOrWhiteSpace(reason)) return Invalid("reason", "A reason is required", "ReasonRequired");
                var r = new Reason { Company = Co(h), Id = Db.Reasons.Select(x => x.Id).DefaultIfEmpty().Max() + 1, Text = reason.Trim() };
                Db.Reasons.Add(r);
                return Results.Ok(new { id = r.Id, reason = r.Text });
            });

            app.MapDelete("/private/fmc/reasons/{id}", (HttpContext h, long id) =>
                Db.Reasons.RemoveAll(r => r.Company == Co(h) && r.Id == id) > 0 ? Results.NoContent() : Results.NotFound());

            app.MapGet("/private/endoflife", (string language) =>
            {
                var e = Db.EndOfLife;
                return Results.Ok(new
                {
                    endOfLifeNearby = e.Nearby, endOfLifeReached = e.Reached, urlToBradaRioPreviewAppinAndroidStore = e.AndroidStoreUrl,
                    urlToBradaRioPreviewAppinAppleStore = e.AppleStoreUrl,
                    xamarinAppEndOfLifeMessage = e.Messages.GetValueOrDefault(language ?? "") ?? e.Messages.GetValueOrDefault("en")
                });
            });

            return app;
        }

        // Bearer token of the sign-in stand-in, company header, Api-Version and paging are checked
        // before any endpoint runs.
        static bool Admit(HttpContext h)
        {
            var path = h.Request.Path.Value ?? "";
            var account = path.StartsWith("/private/acknowledgenotifications/") ? null : AccountOf(h.Request.Headers.Authorization.ToString());
            if (account == null && !path.StartsWith("/private/acknowledgenotifications/")) return Fail(h, 401);
            h.Items["account"] = account;
            var company = h.Request.Headers["X-COMPANY-IDENTIFIER"].FirstOrDefault();
            if (company == null && path != "/private/companies" && account != null) return Fail(h, 400);
            if (company != null && !(account?.Companies ?? Db.Companies.Select(c => c.Identifier).ToList()).Contains(company)) return Fail(h, 403);
            h.Items["company"] = company;
            if (h.Request.Headers["Api-Version"].ToString() != (Version2.IsMatch($"{h.Request.Method} {path}") ? "2" : "1")) return Fail(h, 400);
            var q = h.Request.Query;
            return !(int.TryParse(q["page"], out var page) && page < 1 || int.TryParse(q["pagesize"], out var size) && size < 1) || Fail(h, 400);
        }

        static bool Fail(HttpContext h, int status)
        {
            h.Response.StatusCode = status;
            return false;
        }

        // The token is "header.payload." with base64url JSON; its "emails"[0] or "name" names the account.
        static Account AccountOf(string authorization)
        {
            if (!authorization.StartsWith("Bearer ")) return null;
            try
            {
                var payload = authorization.Substring(7).Trim().Split('.')[1].Replace('-', '+').Replace('_', '/');
                var claims = JsonNode.Parse(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=')));
                if (claims["exp"] is { } exp && DateTimeOffset.FromUnixTimeSeconds((long)exp) < DateTimeOffset.UtcNow) return null;
                var who = (string)claims["emails"]?[0] ?? (string)claims["name"];
                return Db.Accounts.FirstOrDefault(a => a.Email.Equals(who, StringComparison.OrdinalIgnoreCase) || a.Name == who);
            }
            catch (Exception)
            {
                return null;
            }
        }

        static Account Acc(HttpContext h) => h.Items["account"] as Account;
        static string Co(HttpContext h) => h.Items["company"] as string;
        static IEnumerable<Animal> Herd(HttpContext h) => Db.Animals.Where(a => a.Company == Co(h));
        static IEnumerable<Group> GroupsOf(HttpContext h) => Db.Groups.Where(g => g.Company == Co(h) || g.Company == null && g.Bio);
        static List<Animal> Members(HttpContext h, Group g) => Herd(h).Where(a => a.Active && g?.Holds(a) == true).ToList();
        static double Setting(string type, double @default) => Db.Settings.SelectMany(c => c.Settings).FirstOrDefault(s => s.Type == type)?.Value ?? @default;

        static void Touch(HttpContext h, string mac)
        {
            foreach (var d in Db.Devices.Where(d => d.Company == Co(h) && d.Mac == mac)) d.Modified = Seed.Now;
        }

        static IResult Invalid(string field, string error, string code) =>
            Results.BadRequest(new { message = error, errors = new[] { new { field, error, errorCode = code } } });

        static Dictionary<string, object> Page<T>(IEnumerable<T> all, int page, int size, string key, Func<T, object> map)
        {
            var list = all.ToList();
            return new() { ["total"] = list.Count, ["page"] = page, ["pageSize"] = size, [key] = list.Skip((page - 1) * size).Take(size).Select(map).ToList() };
        }

        static DateTime? Date(string s) =>
            DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : null;

        static bool Since(string s, out DateTime since)
        {
            since = s == null ? DateTime.MinValue : Date(s) ?? DateTime.MaxValue;
            return s == null || Date(s) != null;
        }

        static bool Range(string start, string end, out DateTime from, out DateTime to)
        {
            from = Date(start) ?? default;
            to = Date(end) ?? default;
            return Date(start) != null && Date(end) != null;
        }

        static void MapAnimalSeries(WebApplication app, string route, Func<Animal, DateTime, DateTime, object> make) =>
            app.MapGet(route, (HttpContext h, int id, string startDate, string endDate) =>
            {
                var a = Herd(h).FirstOrDefault(x => x.Id == id);
                if (a == null) return Results.NotFound();
                return Range(startDate, endDate, out var from, out var to) ? Results.Ok(make(a, from, to)) : Results.BadRequest();
            });

        static void MapGroupSeries(WebApplication app, string route, Func<HttpContext, Group, DateTime, DateTime, object> make) =>
            app.MapGet(route, (HttpContext h, long id, string startDate, string endDate) =>
            {
                var g = GroupsOf(h).FirstOrDefault(x => x.Id == id);
                if (g == null) return Results.NotFound();
                return Range(startDate, endDate, out var from, out var to) ? Results.Ok(make(h, g, from, to)) : Results.BadRequest();
            });

        static object AnimalJson(Animal a)
        {
            var calved = Seed.Ago(a.CalvedDaysAgo);
            var pregnant = Seed.Ago(a.PregnantDaysAgo);
            var today = Seed.Now.Date;
            return new
            {
                id = a.Id, registrationNr = a.Reg, animalNr = a.Nr, name = a.Name, birthDate = Seed.Ago(a.BornDaysAgo), biologicalGroup = a.Bio,
                physicalGroupId = a.Group, lactationNr = a.Lact, lactationValue = (long?)null, numberOfInseminations = a.Inseminations, gender = a.Gender,
                status = a.Status, externalId = $"EXT-{a.Id}", daysInLactation = a.Bio != "D" && calved != null ? (int?)(Seed.Now - calved.Value).TotalDays : null,
                fertilityStatus = a.Fertility,
                dateLastFertilityEvent = new[] { calved, pregnant, Seed.Ago(a.InseminatedDaysAgo), Seed.Ago(a.HeatDaysAgo), Seed.Ago(a.DryOffDaysAgo) }.Max(),
                dateImpregnation = pregnant, lastInseminationDate = Seed.Ago(a.InseminatedDaysAgo), lastHeatDate = Seed.Ago(a.HeatDaysAgo), lastCalvingDate = calved,
                pregnancyDate = pregnant, expectedCalvingDate = pregnant?.AddDays(280), deviceId = a.Device, dateModified = a.Modified,
                ruminatingMinutes = a.Device == null ? null : (int?)(Behaviour(a, today.AddHours(-12))[0] * 14.4),
                previousRuminatingMinutes = a.Device == null ? null : (int?)(Behaviour(a, today.AddHours(-36))[0] * 14.4),
                eatingMinutes = a.Device == null ? null : (int?)(Behaviour(a, today.AddHours(-12))[1] * 14.4),
                previousEatingMinutes = a.Device == null ? null : (int?)(Behaviour(a, today.AddHours(-36))[1] * 14.4),
                sireName = a.Sire, fertilityInsightsStatus = a.Insights, expectedCalvingInterval = a.Bio == "J" ? null : (int?)385
            };
        }

        static object AlertJson(Animal a)
        {
            var heat = a.Heat == null ? null : Seed.HoursAgo(a.Heat.HoursAgo);
            var health = a.Health == null ? null : Seed.HoursAgo(a.Health.HoursAgo);
            return new
            {
                animalId = a.Id, latestAlertDateTime = new[] { heat, health }.Max(),
                latestHeatAlertDateTime = heat, latestHeatAlertDuration = a.Heat?.Duration, latestHeatAlertValue = a.Heat?.Value, latestHeatAlertMaxValue = a.Heat?.Max,
                heatLevel = a.Heat?.Level ?? "Normal",
                latestHealthAlertDateTime = health, latestHealthAlertDuration = a.Health?.Duration, healthLevel = a.Health?.Level ?? "Normal",
                temperatureWarning = a.Health?.TempWarning ?? false, recentGroupChangeInHeatAlert = a.Heat?.GroupChange ?? false,
                recentGroupChangeHealthAlert = a.Health?.GroupChange ?? false, alertInterval = (int?)null,
                latestHealthAlertId = a.Health == null ? null : (long?)a.HealthAlertId, latestHeatAlertId = a.Heat == null ? null : (long?)a.HeatAlertId,
                healthAlertV2 = a.Health?.V2
            };
        }

        static object GroupEvents(string company, long? group, DateTime from, DateTime to)
        {
            var list = Db.GroupEvents.Where(e => e.Company == company && e.Group == group && Seed.Ago(e.DaysAgo) >= from && Seed.Ago(e.DaysAgo) <= to)
                .OrderByDescending(e => Seed.Ago(e.DaysAgo)).Select(e => new { date = Seed.Ago(e.DaysAgo), @event = e.Event }).ToList();
            return new { total = list.Count, groupEvents = list };
        }

        static object GroupNutrition(HttpContext h, Group g, DateTime from, DateTime to, int hours)
        {
            var members = Members(h, g);
            var stress = Db.GroupAlerts.Where(x => x.Company == Co(h) && x.Group == g.Id && x.Type == "HeatStress").Select(x => Seed.HoursAgo(x.HoursAgo)).FirstOrDefault();
            var list = (members.Count == 0 ? new List<DateTime>() : Steps(null, from, to, hours)).Select(t =>
            {
                var rows = members.Select(m => Behaviour(m, t.AddHours(hours / 2))).ToList();
                // Percentages as minutes per hour, or hours per day.
                double Avg(int i) => Math.Round(rows.Average(r => r[i]) * (hours == 1 ? 0.6 : 0.24), 1);
                return new
                {
                    time = t, ruminating = Avg(0), eating = Avg(1), notActive = Avg(2), active = Avg(3), highActive = Avg(4),
                    feedfactor = Math.Round(0.9 + 0.2 * Noise(g.Id, t, 5), 2), temperature = Math.Round(12 + 10 * Diurnal(t) + 8 * Bump(t, stress, 12), 1)
                };
            }).ToList();
            return new { total = list.Count, numberOfCowsInGroup = members.Count, groupOverviews = list };
        }

        static object BehaviourPage(Animal a, List<DateTime> times, int offset)
        {
            var list = times.Select(t =>
            {
                var b = Behaviour(a, t.AddHours(offset)).Select(x => Math.Round(x, 1)).ToArray();
                return new { time = t, ruminating = b[0], eating = b[1], notActive = b[2], active = b[3], highActive = b[4] };
            }).ToList();
            return new { total = list.Count, behaviour = list };
        }

        // Series follow a rule from the seed: a daily rhythm, a fixed per-animal noise, a rise in
        // activity around a heat, a dip in rumination and a fever around a health alert.
        static List<DateTime> Steps(Animal a, DateTime from, DateTime to, int hours)
        {
            var list = new List<DateTime>();
            var end = to < Seed.Now ? to : Seed.Now;
            var step = TimeSpan.FromHours(hours).Ticks;
            if (a != null && a.Device == null) return list;
            for (var t = new DateTime((Math.Max(from.Ticks, end.AddDays(-400).Ticks) + step - 1) / step * step, DateTimeKind.Utc); t <= end; t = t.AddTicks(step)) list.Add(t);
            return list;
        }

        static double Noise(long id, DateTime t, int salt)
        {
            var x = Math.Sin(id * 12.9898 + t.Ticks / TimeSpan.TicksPerHour % 100000 * 78.233 + salt * 37.719) * 43758.5453;
            return x - Math.Floor(x);
        }

        static double Diurnal(DateTime t) => 0.5 + 0.5 * Math.Sin((t.Hour - 9) * Math.PI / 12);
        static double Bump(DateTime t, DateTime? at, double width) => at == null ? 0 : Math.Exp(-Math.Pow((t - at.Value).TotalHours / width, 2));
        static DateTime? HeatTime(Animal a) => a.Heat != null ? Seed.HoursAgo(a.Heat.HoursAgo) : Seed.Ago(a.HeatDaysAgo);
        static double Sick(Animal a, DateTime t) => a.Health == null ? 0 : Bump(t, Seed.HoursAgo(a.Health.HoursAgo), 24);
        static object Point(DateTime t, double value) => new { time = t, value = Math.Round(value, 2) };
        static double Chewing(Animal a, DateTime day) => (Behaviour(a, day.AddHours(12))[0] + Behaviour(a, day.AddHours(12))[1]) * 14.4;

        // Percentages of ruminating, eating, not active, active and highly active.
        static double[] Behaviour(Animal a, DateTime t)
        {
            var sick = Sick(a, t);
            var heat = Bump(t, HeatTime(a), 8);
            var ruminating = 36 + 8 * (Noise(a.Id, t, 1) - 0.5) - 18 * sick - 10 * heat;
            var eating = 21 + 6 * (Noise(a.Id, t, 2) - 0.5) - 8 * sick;
            var active = 12 + 5 * Noise(a.Id, t, 4) + 8 * heat - 6 * sick;
            var highActive = 3 + 2 * Noise(a.Id, t, 3) + 12 * heat;
            return new[] { ruminating, eating, 100 - ruminating - eating - active - highActive, active, highActive };
        }
    }
}
