/*
 * Declares the HTTP API as a Refit interface. Refit generates an implementation in which each
 * method sends one request to the relative path in its verb attribute and deserializes the
 * response into the declared return type. Parameters bound to a path placeholder through AliasAs
 * fill that segment, and the remaining simple parameters go into the query string, so page,
 * pagesize, date ranges and filters travel as query values. Every method except
 * AcknowledgeNotifications declares a bearer Authorization header, and each endpoint gets an
 * Api-Version header, either this default or its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;
using BradaRio.Core.Models;
using BradaRio.Models;
using Refit;

namespace BradaRio.Services
{
    /// <summary>
    /// These interface-level headers apply to every method. A method that declares its own
    /// Api-Version header replaces this default, so endpoints marked Api-Version: 2 are sent with
    /// version 2. Localizable(false) marks the literal strings here as not for translation.
    /// </summary>
    [Headers("Api-Version: 1")]
    [Localizable(false)]
    public interface IIBradaRioService
    {
        /// <summary>
        /// The Authorization header names only the Bearer scheme, and no token value is written
        /// anywhere in this interface.
        /// </summary>
        [Get("/private/companies")]
        [Headers("Authorization: Bearer")]
        public Task<CompaniesListModel> GetCompanies();

        [Get("/private/animals")]
        [Headers("Authorization: Bearer", "Api-Version: 2")]
        public Task<AnimalPageModel> GetAnimalPage(int page, int pagesize);

        /// <summary>
        /// Two overloads share this path. This one adds a filter query value, and the one below
        /// omits it, so that request carries no filter parameter at all.
        /// </summary>
        [Get("/private/animals/linked")]
        [Headers("Authorization: Bearer")]
        public Task<LinkedAnimalsPageModel> GetLinkedAnimalPage(string filter, int page, int pagesize, bool showAnimalName);

        [Get("/private/animals/linked")]
        [Headers("Authorization: Bearer")]
        public Task<LinkedAnimalsPageModel> GetLinkedAnimalPage(int page, int pagesize, bool showAnimalName);
        
        /// <summary>
        /// Uses the same path and version as GetAnimalPage, and adds a modifiedSince query value
        /// that the caller passes as an already formatted string.
        /// </summary>
        [Get("/private/animals")]
        [Headers("Authorization: Bearer", "Api-Version: 2")]
        public Task<AnimalPageModel> GetModifiedAnimalPage(int page, int pagesize, [AliasAs("modifiedSince")] string modifiedSince);

        [Get("/private/security")]
        [Headers("Authorization: Bearer", "Api-Version: 2")]
        public Task<SecurityPageModel> GetSecurity();

        [Get("/private/alerts")]
        [Headers("Authorization: Bearer", "Api-Version: 1")]
        public Task<AlertPageModel> GetAlertPage(int page, int pagesize);

        /// <summary>
        /// Sends the same request as GetAlertPage, but returns the response body as an unparsed
        /// string instead of deserializing it into AlertPageModel.
        /// </summary>
        [Get("/private/alerts")]
        [Headers("Authorization: Bearer", "Api-Version: 1")]
        public Task<string> GetAlertPageRaw(int page, int pagesize);
        
        [Get("/private/transitionAlerts")]
        [Headers("Authorization: Bearer", "Api-Version: 2")]
        public Task<TransitionAlertPageModel> GetTransitionAlertPage(int page, int pagesize);

        [Get("/private/groupAlerts")]
        [Headers("Authorization: Bearer")]
        public Task<GroupAlertsPageModel> GetGroupAlertPage(int page, int pagesize);

        [Get("/private/actionAlerts")]
        [Headers("Authorization: Bearer")]
        public Task<ActionAlertsPageModel> GetActionAlertPage(int page, int pagesize);

        [Post("/private/actionAlerts")]
        [Headers("Authorization: Bearer")]
        public Task CreateActionAlerts(IList<ActionAlertCreatedModel> alertActionCreatedCommands);

        [Get("/private/systemstatus")]
        [Headers("Authorization: Bearer")]
        public Task<DevicePageModel> GetSystemStatusPage(int page, int pagesize);

        [Get("/private/systemstatus")]
        [Headers("Authorization: Bearer")]
        public Task<DevicePageModel> GetModifiedSystemStatusPage(int page, int pagesize, [AliasAs("modifiedSince")] string modifiedSince);

        /// <summary>
        /// AliasAs binds animalId to the {id} segment, and startDate and endDate are sent as query
        /// strings in whatever format the caller builds. For example, animalId 42 with dates a and
        /// b requests /private/animals/42/behaviour/activity?startDate=a&amp;endDate=b.
        /// </summary>
        [Get("/private/animals/{id}/behaviour/activity")]
        [Headers("Authorization: Bearer", "Api-Version: 2")]
        public Task<ActivityV2PageModel> GetAnimalActivity([AliasAs("id")] int animalId, string startDate, string endDate);

        [Get("/private/animals/{id}/temperatures")]
        [Headers("Authorization: Bearer")]
        public Task<TemperaturePageModel> GetAnimalTemperature([AliasAs("id")] int animalId, string startDate, string endDate);

        [Get("/private/animals/{id}/transitionbehavior")]
        [Headers("Authorization: Bearer")]
        public Task<List<CowTransitionPeriodPageModel>> GetAnimalTransitionPeriod([AliasAs("id")] int animalId, string startDate, string endDate);

        [Get("/private/animals/{id}/nutrition")]
        [Headers("Authorization: Bearer")]
        public Task<CowNutritionPageModel> GetAnimalNutrition([AliasAs("id")] int animalId, string startDate, string endDate);

        /// <summary>
        /// Unlike most endpoints, this path has no /private prefix. GetPhysicalGroups below is the
        /// only other such case.
        /// </summary>
        [Get("/animals/{id}")]
        [Headers("Authorization: Bearer")]
        public Task<AnimalModel> GetAnimal([AliasAs("id")] int animalId);

        [Get("/private/animals/{id}/behaviour/day")]
        [Headers("Authorization: Bearer")]
        public Task<BehaviourPageModel> GetAnimalBehaviour([AliasAs("id")] int animalId, string startDate, string endDate);

        [Get("/private/animals/{id}/behaviour/hour")]
        [Headers("Authorization: Bearer")]
        public Task<BehaviourPageModel> GetAnimalBehaviourByHour([AliasAs("id")] int animalId, string startDate, string endDate);

        /// <summary>
        /// Both animalId and macAddress fill path segments, so this request has no query string.
        /// Refit URL-encodes the macAddress value as it inserts it into the path.
        /// </summary>
        [Post("/private/animals/{id}/linking/{macAddress}")]
        [Headers("Authorization: Bearer")]
        public Task<AnimalModel> LinkCowToSensor([AliasAs("id")] int animalId, string macAddress);

        [Post("/private/animals/{id}/delinking")]
        [Headers("Authorization: Bearer")]
        public Task<AnimalModel> DelinkCow([AliasAs("id")] int animalId);

        /// <summary>
        /// Settings are created here with POST, then updated with PUT or removed with DELETE
        /// through the installationId path segment.
        /// </summary>
        [Post("/private/notificationsettings")]
        [Headers("Authorization: Bearer", "Api-Version: 2")]
        public Task<NotificationSettingsDto> PostNotificationSettings(NotificationSettingsDto body);

        [Put("/private/notificationsettings/{installationId}")]
        [Headers("Authorization: Bearer", "Api-Version: 2")]
        public Task PutNotificationSettings([AliasAs("installationId")] string installationId, NotificationSettingsDto body);

        [Delete("/private/notificationsettings/{installationId}")]
        [Headers("Authorization: Bearer")]
        public Task DeleteNotificationSettings([AliasAs("installationId")] string installationId);

        [Get("/private/nutrition/groupOverview/{groupId}/hour")]
        [Headers("Authorization: Bearer")]
        public Task<NutritionPageModel> GetNutritionByHour([AliasAs("groupId")] long groupId, string startDate, string endDate);

        [Get("/private/nutrition/groupOverview/{groupId}/day")]
        [Headers("Authorization: Bearer")]
        public Task<NutritionPageModel> GetNutritionByDay([AliasAs("groupId")] long groupId, string startDate, string endDate);

        [Get("/private/groups/{groupId}/events")]
        [Headers("Authorization: Bearer")]
        public Task<GroupEventsPageModel> GetGroupEvents([AliasAs("groupId")] long groupId, string startDate, string endDate);

        [Get("/private/animals/{animalId}/events")]
        [Headers("Authorization: Bearer")]
        public Task<CowEventsPageModel> GetAnimalEvents([AliasAs("animalId")] long animalId, string startDate, string endDate);

        [Get("/private/animals/{animalId}/groupEvents")]
        [Headers("Authorization: Bearer")]
        public Task<GroupEventsPageModel> GetAnimalGroupEvents([AliasAs("animalId")] long animalId, string startDate, string endDate);

        [Get("/private/nutrition/behaviorAroundEvent/{eventName}")]
        [Headers("Authorization: Bearer")]
        public Task<BehaviorAroundEventPageModel> GetBehaviorAroundEvent([AliasAs("eventName")] string eventName, string startDate, string endDate);

        [Get("/private/groups")]
        [Headers("Authorization: Bearer")]
        public Task<List<GroupModel>> GetGroups();

        [Get("/groups")]
        [Headers("Authorization: Bearer")]
        public Task<PhysicalGroupPageModel> GetPhysicalGroups();
        
        [Get("/private/settings")]
        [Headers("Authorization: Bearer")]
        public Task<SettingsPageModel> GetSettings();
        
        /// <summary>
        /// activeAfter and activeBefore are query strings that bound the command window, and the
        /// caller sets their format.
        /// </summary>
        [Get("/private/fmc/commands/betweenDates")]
        [Headers("Authorization: Bearer")]
        public Task<IList<FmcCommandModel>> GetFindMyCowCommandsBetweenDates(string activeAfter, string activeBefore);

        [Post("/private/fmc/commands")]
        [Headers("Authorization: Bearer")]
        public Task PostNewFindMyCowCommands(IList<FmcNewCommandModel> newCommands);
        
        [Post("/private/fmc/actionlog")]
        [Headers("Authorization: Bearer")]
        public Task PostNewFindMyCowCommandEvents(IList<FmcCommandActionLogModel> events);
        
        [Post("/private/fmc/reasons")]
        [Headers("Authorization: Bearer")]
        public Task<FmcReasonDto> CreateFindMyCowCommandReason(string reason);
        
        [Get("/private/fmc/reasons")]
        [Headers("Authorization: Bearer")]
        public Task<IList<FmcReasonDto>> GetFindMyCowCommandReasons();
        
        [Delete("/private/fmc/reasons/{id}")]
        [Headers("Authorization: Bearer")]
        public Task DeleteFindMyCowCommandReason([AliasAs("id")] long id);
        
        [Get("/private/devices/linkable")]
        [Headers("Authorization: Bearer")]
        public Task<LinkableDevicesDto> GetLinkableDevicesPage(int page, int pagesize);

        [Get("/private/devices/linkable")]
        [Headers("Authorization: Bearer")]
        public Task<LinkableDevicesDto> GetLinkableDevicesPage(string filter, int page, int pagesize);

        /// <summary>
        /// Declares no Authorization header, so only the interface-level Api-Version: 1 header is
        /// added here. Body marks the ids list as the serialized request payload. Returning
        /// HttpResponseMessage hands the caller the raw response, so it can inspect the status and
        /// content itself.
        /// </summary>
        [Post("/private/acknowledgenotifications/{installationId}")]
        public Task<HttpResponseMessage> AcknowledgeNotifications([AliasAs("installationId")] string installationId, [Body] NotificationsList ids);

        /// <summary>
        /// The language string is sent as a query value alongside the bearer header.
        /// </summary>
        [Get("/private/endoflife")]
        [Headers("Authorization: Bearer")]
        public Task<EndOfLifeDto> GetEndOfLifeStatus(string language);
    }
}
