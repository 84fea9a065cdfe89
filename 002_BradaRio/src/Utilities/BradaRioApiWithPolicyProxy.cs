/*
 * Nothing is cached or changed on the way through. The constructor stores the inner service and
 * the policy. Each member hands ExecuteAsync a lambda that calls the inner member of the same name
 * with its own parameters, and returns the policy's task without awaiting it. A caller therefore
 * gets the inner result of the attempt that succeeded, or the exception the policy finally lets
 * through.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BradaRio.Core.Models;
using BradaRio.Models;
using BradaRio.Services;
using Polly;
using Refit;

namespace BradaRio.Utilities
{
	/// <summary>
	/// Decorator that routes every IIBradaRioService call through one Polly policy. Each method
	/// only wraps the inner call, so a retry runs the whole HTTP request again with the same
	/// arguments.
	/// </summary>
	internal class BradaRioApiWithPolicyProxy : IIBradaRioService
	{
		/// <summary>
		/// The service every call is forwarded to; the proxy calls nothing else.
		/// </summary>
		private readonly IIBradaRioService _original;
		/// <summary>
		/// One instance wraps every endpoint. If the policy keeps state, such as a circuit
		/// breaker's failure count, that state is shared across all methods here rather than kept
		/// per endpoint.
		/// </summary>
		private readonly AsyncPolicy _policy;

		public BradaRioApiWithPolicyProxy(IIBradaRioService original, AsyncPolicy policy)
		{
			_original = original;
			_policy = policy;
		}

		/// <summary>
		/// The lambda captures the ids object by reference, not a copy, so each attempt the policy
		/// makes sends that object as it stands at that moment.
		/// </summary>
		public Task<HttpResponseMessage> AcknowledgeNotifications(string installationId, NotificationsList ids)
		{
			return _policy.ExecuteAsync(() => _original.AcknowledgeNotifications(installationId, ids));
		}

		public Task<FmcReasonDto> CreateFindMyCowCommandReason(string reason)
		{
			return _policy.ExecuteAsync(() => _original.CreateFindMyCowCommandReason(reason));
		}

		/// <summary>
		/// Task-only members use the non-generic ExecuteAsync overload, so the caller sees
		/// completion or an exception but no value.
		/// </summary>
		public Task DeleteFindMyCowCommandReason(long id)
		{
			return _policy.ExecuteAsync(() => _original.DeleteFindMyCowCommandReason(id));
		}

		public Task DeleteNotificationSettings(string installationId)
		{
			return _policy.ExecuteAsync(() => _original.DeleteNotificationSettings(installationId));
		}

		public Task<AnimalModel> DelinkCow(int animalId)
		{
			return _policy.ExecuteAsync(() => _original.DelinkCow(animalId));
		}

		/// <summary>
		/// The four paged alert getters differ only in the inner member and the result type. page
		/// and pagesize pass through unchanged, so page numbering follows the inner service's
		/// convention.
		/// </summary>
		public Task<AlertPageModel> GetAlertPage(int page, int pagesize)
		{
			return _policy.ExecuteAsync(() => _original.GetAlertPage(page, pagesize));
		}

		public Task<TransitionAlertPageModel> GetTransitionAlertPage(int page, int pagesize)
		{
			return _policy.ExecuteAsync(() => _original.GetTransitionAlertPage(page, pagesize));
		}

		public Task<GroupAlertsPageModel> GetGroupAlertPage(int page, int pagesize)
		{
			return _policy.ExecuteAsync(() => _original.GetGroupAlertPage(page, pagesize));
		}
		
		public Task<ActionAlertsPageModel> GetActionAlertPage(int page, int pagesize)
		{
			return _policy.ExecuteAsync(() => _original.GetActionAlertPage(page, pagesize));
		}

		/// <summary>
		/// The list reference is captured, not copied, so changes made to it while an attempt is
		/// pending go out with the next attempt.
		/// </summary>
		public Task CreateActionAlerts(IList<ActionAlertCreatedModel> alertActionCreatedCommands)
		{
			return _policy.ExecuteAsync(() => _original.CreateActionAlerts(alertActionCreatedCommands));
		}

		/// <summary>
		/// The string result is handed back as is; the policy sees only a Task&lt;string&gt; and
		/// never inspects its content.
		/// </summary>
		public Task<string> GetAlertPageRaw(int page, int pagesize)
		{
			return _policy.ExecuteAsync(() => _original.GetAlertPageRaw(page, pagesize));
		}

		public Task<AnimalModel> GetAnimal(int animalId)
		{
			return _policy.ExecuteAsync(() => _original.GetAnimal(animalId));
		}

		/// <summary>
		/// Date ranges are forwarded as strings with no parsing or formatting here, so callers must
		/// already pass the form the inner service expects.
		/// </summary>
		public Task<ActivityV2PageModel> GetAnimalActivity(int animalId, string startDate, string endDate)
		{
			return _policy.ExecuteAsync(() => _original.GetAnimalActivity(animalId, startDate, endDate));
		}

		public Task<BehaviourPageModel> GetAnimalBehaviour(int animalId, string startDate, string endDate)
		{
			return _policy.ExecuteAsync(() => _original.GetAnimalBehaviour(animalId, startDate, endDate));
		}

		public Task<BehaviourPageModel> GetAnimalBehaviourByHour(int animalId, string startDate, string endDate)
		{
			return _policy.ExecuteAsync(() => _original.GetAnimalBehaviourByHour(animalId, startDate, endDate));
		}

		/// <summary>
		/// Animal ids are long here while GetAnimal takes int; each wrapper keeps the exact
		/// parameter type of its inner member.
		/// </summary>
		public Task<CowEventsPageModel> GetAnimalEvents(long animalId, string startDate, string endDate)
		{
			return _policy.ExecuteAsync(() => _original.GetAnimalEvents(animalId, startDate, endDate));
		}

		public Task<GroupEventsPageModel> GetAnimalGroupEvents(long animalId, string startDate, string endDate)
		{
			return _policy.ExecuteAsync(() => _original.GetAnimalGroupEvents(animalId, startDate, endDate));
		}

		public Task<AnimalPageModel> GetAnimalPage(int page, int pagesize)
		{
			return _policy.ExecuteAsync(() => _original.GetAnimalPage(page, pagesize));
		}

		public Task<TemperaturePageModel> GetAnimalTemperature(int animalId, string startDate, string endDate)
		{
			return _policy.ExecuteAsync(() => _original.GetAnimalTemperature(animalId, startDate, endDate));
		}

		public Task<BehaviorAroundEventPageModel> GetBehaviorAroundEvent(string eventName, string startDate, string endDate)
		{
			return _policy.ExecuteAsync(() => _original.GetBehaviorAroundEvent(eventName, startDate, endDate));
		}

		/// <summary>
		/// Parameterless getters like this one still run under the same policy as calls with
		/// arguments.
		/// </summary>
		public Task<CompaniesListModel> GetCompanies()
		{
			return _policy.ExecuteAsync(() => _original.GetCompanies());
		}

		public Task<IList<FmcReasonDto>> GetFindMyCowCommandReasons()
		{
			return _policy.ExecuteAsync(() => _original.GetFindMyCowCommandReasons());
		}

		/// <summary>
		/// Both bounds are strings, so their order must match the inner parameters; the compiler
		/// would not catch a swap.
		/// </summary>
		public Task<IList<FmcCommandModel>> GetFindMyCowCommandsBetweenDates(string activeAfter, string activeBefore)
		{
			return _policy.ExecuteAsync(() => _original.GetFindMyCowCommandsBetweenDates(activeAfter, activeBefore));
		}

		public Task<GroupEventsPageModel> GetGroupEvents(long groupId, string startDate, string endDate)
		{
			return _policy.ExecuteAsync(() => _original.GetGroupEvents(groupId, startDate, endDate));
		}

		public Task<List<GroupModel>> GetGroups()
		{
			return _policy.ExecuteAsync(() => _original.GetGroups());
		}

		/// <summary>
		/// Two overloads share this name. The filter-less one calls the inner filter-less overload
		/// rather than passing a null or empty filter, so the two requests stay distinct.
		/// </summary>
		public Task<LinkableDevicesDto> GetLinkableDevicesPage(int page, int pagesize)
		{
			return _policy.ExecuteAsync(() => _original.GetLinkableDevicesPage(page, pagesize));
		}

		public Task<LinkableDevicesDto> GetLinkableDevicesPage(string filter, int page, int pagesize)
		{
			return _policy.ExecuteAsync(() => _original.GetLinkableDevicesPage(filter, page, pagesize));
		}
		public Task<LinkedAnimalsPageModel> GetLinkedAnimalPage(string filter, int page, int pagesize, bool showAnimalName)
		{
			return _policy.ExecuteAsync(() => _original.GetLinkedAnimalPage(filter, page, pagesize, showAnimalName));
		}

		public Task<LinkedAnimalsPageModel> GetLinkedAnimalPage(int page, int pagesize, bool showAnimalName)
		{
			return _policy.ExecuteAsync(() => _original.GetLinkedAnimalPage(page, pagesize, showAnimalName));
		}

		/// <summary>
		/// modifiedSince is forwarded as a string, like the date ranges; it is neither built nor
		/// checked here.
		/// </summary>
		public Task<AnimalPageModel> GetModifiedAnimalPage(int page, int pagesize, string modifiedSince)
		{
			return _policy.ExecuteAsync(() => _original.GetModifiedAnimalPage(page, pagesize, modifiedSince));
		}

		public Task<DevicePageModel> GetModifiedSystemStatusPage(int page, int pagesize, string modifiedSince)
		{
			return _policy.ExecuteAsync(() => _original.GetModifiedSystemStatusPage(page, pagesize, modifiedSince));
		}

		/// <summary>
		/// The by-day and by-hour wrappers take the same arguments and differ only in which inner
		/// member they call.
		/// </summary>
		public Task<NutritionPageModel> GetNutritionByDay(long groupId, string startDate, string endDate)
		{
			return _policy.ExecuteAsync(() => _original.GetNutritionByDay(groupId, startDate, endDate));
		}

		public Task<NutritionPageModel> GetNutritionByHour(long groupId, string startDate, string endDate)
		{
			return _policy.ExecuteAsync(() => _original.GetNutritionByHour(groupId, startDate, endDate));
		}

		public Task<PhysicalGroupPageModel> GetPhysicalGroups()
		{
			return _policy.ExecuteAsync(() => _original.GetPhysicalGroups());
		}

		public Task<SecurityPageModel> GetSecurity()
		{
			return _policy.ExecuteAsync(() => _original.GetSecurity());
		}

		public Task<SettingsPageModel> GetSettings()
		{
			return _policy.ExecuteAsync(() => _original.GetSettings());
		}

		public Task<DevicePageModel> GetSystemStatusPage(int page, int pagesize)
		{
			return _policy.ExecuteAsync(() => _original.GetSystemStatusPage(page, pagesize));
		}

		public Task<AnimalModel> LinkCowToSensor(int animalId, string macAddress)
		{
			return _policy.ExecuteAsync(() => _original.LinkCowToSensor(animalId, macAddress));
		}

		public Task PostNewFindMyCowCommandEvents(IList<FmcCommandActionLogModel> events)
		{
			return _policy.ExecuteAsync(() => _original.PostNewFindMyCowCommandEvents(events));
		}

		/// <summary>
		/// Like the other list-taking posts, this one sends whatever the captured list holds at
		/// each attempt.
		/// </summary>
		public Task PostNewFindMyCowCommands(IList<FmcNewCommandModel> newCommands)
		{
			return _policy.ExecuteAsync(() => _original.PostNewFindMyCowCommands(newCommands));
		}

		/// <summary>
		/// Returns the NotificationSettingsDto produced by the inner call, not the body passed in.
		/// </summary>
		public Task<NotificationSettingsDto> PostNotificationSettings(NotificationSettingsDto body)
		{
			return _policy.ExecuteAsync(() => _original.PostNotificationSettings(body));
		}

		public Task PutNotificationSettings(string installationId, NotificationSettingsDto body)
		{
			return _policy.ExecuteAsync(() => _original.PutNotificationSettings(installationId, body));
		}

		/// <summary>
		/// The AliasAs attribute is repeated from the interface. Here the value is simply passed by
		/// position to the inner member.
		/// </summary>
		public Task<List<CowTransitionPeriodPageModel>> GetAnimalTransitionPeriod([AliasAs("id")] int animalId, string startDate, string endDate)
		{
			return _policy.ExecuteAsync(() => _original.GetAnimalTransitionPeriod(animalId, startDate, endDate));
		}

        public Task<CowNutritionPageModel> GetAnimalNutrition([AliasAs("id")] int animalId, string startDate, string endDate)
        {
            return _policy.ExecuteAsync(() => _original.GetAnimalNutrition(animalId, startDate, endDate));
        }

		/// <summary>
		/// Every interface member must be forwarded here; a new one on IIBradaRioService makes this
		/// class fail to compile until it is added.
		/// </summary>
		public Task<EndOfLifeDto> GetEndOfLifeStatus(string language)
		{
			// The language string is forwarded unchanged; no default is chosen here.
			return _policy.ExecuteAsync(() => _original.GetEndOfLifeStatus(language));
		}
    }
}
