#pragma warning disable
namespace Refit.Implementation {
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using Refit;

/// <inheritdoc />
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[global::System.Diagnostics.DebuggerNonUserCode]
[global::BradaRioRefitInternalGenerated.Preserve]
[global::System.Reflection.Obfuscation(Exclude=true)]
[global::System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
internal static partial class Generated
{
    /// <inheritdoc />
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::BradaRioRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    partial class BradaRioServicesIIBradaRioService : global::BradaRio.Services.IIBradaRioService
    {
        
        /// <inheritdoc />
        public BradaRioServicesIIBradaRioService(HttpClient client, IRequestBuilder requestBuilder)
        {
            // Client has only a getter, so this is the one place it is set. Every method below
            // passes this same instance to the request delegate, so any base address and default
            // headers it carries apply to every request made through this class.
            Client = client;
            // Kept readonly so the builder cannot be swapped after construction. Nothing checks it
            // for null here, so a null builder only fails later, with a NullReferenceException on
            // the first method call.
            this.requestBuilder = requestBuilder;
        }
        
        /// <inheritdoc />
        public HttpClient Client { get; }
        /// <summary>
        /// Shared by every method, which calls BuildRestResultFuncForMethod on it each time to get
        /// the delegate that performs the HTTP call for that interface method.
        /// </summary>
        readonly IRequestBuilder requestBuilder;
                /// <inheritdoc />
        public Task<global::BradaRio.Models.CompaniesListModel> GetCompanies()
        {
            // A parameterless method still passes an array. Its length must equal the parameter
            // count of the interface method, which here is zero.
            var arguments = new object[] {  };
            // The name plus the Type array together identify the interface method. An empty Type
            // array selects the overload that takes no parameters.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetCompanies", new Type[] {  });
            // The delegate returns a plain object, so it has to be cast back. If the object is not
            // this exact task type, the cast throws InvalidCastException at the call site, before
            // any await.
            return (Task<global::BradaRio.Models.CompaniesListModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.AnimalPageModel> GetAnimalPage(int page, int pagesize)
        {
            // The int values are boxed into the array in the same order as the interface
            // parameters, because the builder matches arguments to parameters by position.
            // Swapping page and pagesize here would silently swap them in the request.
            var arguments = new object[] { page, pagesize };
            // The Type list has to match the interface signature exactly, including order. If a
            // parameter type changes on the interface, this list must change with it, or the
            // lookup no longer finds the method.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalPage", new Type[] { typeof(int), typeof(int) });
            // The caller gets the task straight from the delegate. Any failure in sending or
            // deserializing the request shows up when that task is awaited.
            return (Task<global::BradaRio.Models.AnimalPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.LinkedAnimalsPageModel> GetLinkedAnimalPage(string filter, int page, int pagesize, bool showAnimalName)
        {
            // This overload takes a filter string first. Because the method name is shared with
            // the next overload, only the argument count and order and the Type list below tell
            // the two apart.
            var arguments = new object[] { filter, page, pagesize, showAnimalName };
            // With four types (string, int, int, bool), the lookup picks the filtered overload.
            // For example, a call with "x", 1, 50, true produces this list and this overload.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetLinkedAnimalPage", new Type[] { typeof(string), typeof(int), typeof(int), typeof(bool) });
            return (Task<global::BradaRio.Models.LinkedAnimalsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.LinkedAnimalsPageModel> GetLinkedAnimalPage(int page, int pagesize, bool showAnimalName)
        {
            // Same method name as the previous overload but without the filter. For example, a
            // call with 1, 50, true packs {1, 50, true}, and the three-type list below selects the
            // unfiltered overload.
            var arguments = new object[] { page, pagesize, showAnimalName };
            // The three-type list (int, int, bool) is what keeps the lookup from matching the
            // four-parameter GetLinkedAnimalPage overload.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetLinkedAnimalPage", new Type[] { typeof(int), typeof(int), typeof(bool) });
            return (Task<global::BradaRio.Models.LinkedAnimalsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.AnimalPageModel> GetModifiedAnimalPage(int page, int pagesize, string modifiedSince)
        {
            // The modifiedSince string goes into the array unchanged. Any date formatting has to
            // be done by the caller before this method is called.
            var arguments = new object[] { page, pagesize, modifiedSince };
            // The order int, int, string has to match the interface declaration, because the
            // overload is resolved by name plus this exact sequence.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetModifiedAnimalPage", new Type[] { typeof(int), typeof(int), typeof(string) });
            return (Task<global::BradaRio.Models.AnimalPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.SecurityPageModel> GetSecurity()
        {
            // No parameters, so the array is empty and the request depends only on the interface
            // method's own definition.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetSecurity", new Type[] {  });
            return (Task<global::BradaRio.Models.SecurityPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.AlertPageModel> GetAlertPage(int page, int pagesize)
        {
            // Same packing as GetAnimalPage: page and pagesize go in positional order.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAlertPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.AlertPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<string> GetAlertPageRaw(int page, int pagesize)
        {
            // Takes the same arguments as GetAlertPage, but the task type differs.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAlertPageRaw", new Type[] { typeof(int), typeof(int) });
            // With Task<string> as the declared return type, Refit returns the response body as
            // text instead of deserializing it into a model. The cast therefore has to be to
            // Task<string>.
            return (Task<string>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.TransitionAlertPageModel> GetTransitionAlertPage(int page, int pagesize)
        {
            // Paging arguments are boxed in declared order. Nothing here checks their range, so
            // zero or negative values are passed through unchanged.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetTransitionAlertPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.TransitionAlertPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.GroupAlertsPageModel> GetGroupAlertPage(int page, int pagesize)
        {
            // Packs page and pagesize for the group alert lookup, the same way as the other paged
            // methods.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetGroupAlertPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.GroupAlertsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.ActionAlertsPageModel> GetActionAlertPage(int page, int pagesize)
        {
            // Packs page and pagesize positionally, as the action alert interface method declares
            // them.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetActionAlertPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.ActionAlertsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task CreateActionAlerts(IList<global::BradaRio.Models.ActionAlertCreatedModel> alertActionCreatedCommands)
        {
            // The list goes into the array as one element, by reference: the array holds the
            // caller's list, not a copy. Changes the caller makes before the request is serialized
            // can therefore show up in the request.
            var arguments = new object[] { alertActionCreatedCommands };
            // The Type list names the declared IList<ActionAlertCreatedModel> type, not the
            // runtime type of the argument, so passing a List or an array still resolves to this
            // method.
            var func = requestBuilder.BuildRestResultFuncForMethod("CreateActionAlerts", new Type[] { typeof(IList<global::BradaRio.Models.ActionAlertCreatedModel>) });
            // The declared return type is plain Task, so the caller learns only whether the call
            // finished or failed, with no response value.
            return (Task)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.DevicePageModel> GetSystemStatusPage(int page, int pagesize)
        {
            // Paged device query. Arguments are boxed in page, pagesize order.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetSystemStatusPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.DevicePageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.DevicePageModel> GetModifiedSystemStatusPage(int page, int pagesize, string modifiedSince)
        {
            // Same shape as GetModifiedAnimalPage: two ints, then a modifiedSince string passed
            // exactly as given.
            var arguments = new object[] { page, pagesize, modifiedSince };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetModifiedSystemStatusPage", new Type[] { typeof(int), typeof(int), typeof(string) });
            return (Task<global::BradaRio.Models.DevicePageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.ActivityV2PageModel> GetAnimalActivity(int animalId, string startDate, string endDate)
        {
            // animalId is boxed as int, and the two date strings follow unchanged. The position of
            // startDate before endDate must match the interface.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalActivity", new Type[] { typeof(int), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.ActivityV2PageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.TemperaturePageModel> GetAnimalTemperature(int animalId, string startDate, string endDate)
        {
            // Same (int, string, string) shape as GetAnimalActivity. Only the method name passed
            // to the builder makes this a different request.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalTemperature", new Type[] { typeof(int), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.TemperaturePageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<List<global::BradaRio.Models.CowTransitionPeriodPageModel>> GetAnimalTransitionPeriod(int animalId, string startDate, string endDate)
        {
            // Packs animalId and the two date strings in declared order.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalTransitionPeriod", new Type[] { typeof(int), typeof(string), typeof(string) });
            // The return type here is a List of models rather than a single page model, so the
            // cast has to name the List type.
            return (Task<List<global::BradaRio.Models.CowTransitionPeriodPageModel>>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.CowNutritionPageModel> GetAnimalNutrition(int animalId, string startDate, string endDate)
        {
            // Another (int, string, string) call. The method name string must match the interface
            // member name, or the lookup finds nothing.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalNutrition", new Type[] { typeof(int), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.CowNutritionPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.AnimalModel> GetAnimal(int animalId)
        {
            // A single int argument, boxed into a one-element array.
            var arguments = new object[] { animalId };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimal", new Type[] { typeof(int) });
            return (Task<global::BradaRio.Models.AnimalModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.BehaviourPageModel> GetAnimalBehaviour(int animalId, string startDate, string endDate)
        {
            // Packs animalId plus the date range in declared order.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalBehaviour", new Type[] { typeof(int), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.BehaviourPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.BehaviourPageModel> GetAnimalBehaviourByHour(int animalId, string startDate, string endDate)
        {
            // Uses the same argument shape and return model as GetAnimalBehaviour. The name passed
            // below is the only thing that selects the other interface method.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalBehaviourByHour", new Type[] { typeof(int), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.BehaviourPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.AnimalModel> LinkCowToSensor(int animalId, string macAddress)
        {
            // The animal id and the macAddress string are packed in declared order. The string is
            // passed through without any format check.
            var arguments = new object[] { animalId, macAddress };
            var func = requestBuilder.BuildRestResultFuncForMethod("LinkCowToSensor", new Type[] { typeof(int), typeof(string) });
            return (Task<global::BradaRio.Models.AnimalModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.AnimalModel> DelinkCow(int animalId)
        {
            // Only the animal id is sent. The task result is the AnimalModel the service returns.
            var arguments = new object[] { animalId };
            var func = requestBuilder.BuildRestResultFuncForMethod("DelinkCow", new Type[] { typeof(int) });
            return (Task<global::BradaRio.Models.AnimalModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Core.Models.NotificationSettingsDto> PostNotificationSettings(global::BradaRio.Core.Models.NotificationSettingsDto body)
        {
            // The DTO goes into the array by reference. The task resolves to a
            // NotificationSettingsDto read from the response.
            var arguments = new object[] { body };
            var func = requestBuilder.BuildRestResultFuncForMethod("PostNotificationSettings", new Type[] { typeof(global::BradaRio.Core.Models.NotificationSettingsDto) });
            return (Task<global::BradaRio.Core.Models.NotificationSettingsDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task PutNotificationSettings(string installationId, global::BradaRio.Core.Models.NotificationSettingsDto body)
        {
            // installationId comes first and the body DTO second, matching the interface order
            // that the builder maps by position.
            var arguments = new object[] { installationId, body };
            var func = requestBuilder.BuildRestResultFuncForMethod("PutNotificationSettings", new Type[] { typeof(string), typeof(global::BradaRio.Core.Models.NotificationSettingsDto) });
            // Returns a plain Task, so the caller gets no response content, only completion or
            // failure.
            return (Task)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task DeleteNotificationSettings(string installationId)
        {
            // A single string argument. A null installationId is stored as a null element and left
            // for the request builder to handle.
            var arguments = new object[] { installationId };
            var func = requestBuilder.BuildRestResultFuncForMethod("DeleteNotificationSettings", new Type[] { typeof(string) });
            return (Task)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.NutritionPageModel> GetNutritionByHour(long groupId, string startDate, string endDate)
        {
            // groupId is a long, so the Type list below must say typeof(long). Passing typeof(int)
            // would not match the interface method.
            var arguments = new object[] { groupId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetNutritionByHour", new Type[] { typeof(long), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.NutritionPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.NutritionPageModel> GetNutritionByDay(long groupId, string startDate, string endDate)
        {
            // Same (long, string, string) shape as GetNutritionByHour. Only the method name
            // differs.
            var arguments = new object[] { groupId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetNutritionByDay", new Type[] { typeof(long), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.NutritionPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.GroupEventsPageModel> GetGroupEvents(long groupId, string startDate, string endDate)
        {
            // Packs the long groupId and the date strings in the order the interface declares
            // them.
            var arguments = new object[] { groupId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetGroupEvents", new Type[] { typeof(long), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.GroupEventsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.CowEventsPageModel> GetAnimalEvents(long animalId, string startDate, string endDate)
        {
            // animalId is a long here, while most other animal methods take an int, and the Type
            // list follows that.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalEvents", new Type[] { typeof(long), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.CowEventsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.GroupEventsPageModel> GetAnimalGroupEvents(long animalId, string startDate, string endDate)
        {
            // Another long animalId with a date range. This one resolves to a GroupEventsPageModel
            // result.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalGroupEvents", new Type[] { typeof(long), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.GroupEventsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.BehaviorAroundEventPageModel> GetBehaviorAroundEvent(string eventName, string startDate, string endDate)
        {
            // All three parameters are strings, so only their order distinguishes eventName from
            // the two dates.
            var arguments = new object[] { eventName, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetBehaviorAroundEvent", new Type[] { typeof(string), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.BehaviorAroundEventPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<List<global::BradaRio.Models.GroupModel>> GetGroups()
        {
            // No arguments. The result is cast to a List of GroupModel.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetGroups", new Type[] {  });
            return (Task<List<global::BradaRio.Models.GroupModel>>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.PhysicalGroupPageModel> GetPhysicalGroups()
        {
            // Parameterless call whose result is a single PhysicalGroupPageModel rather than a
            // list.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetPhysicalGroups", new Type[] {  });
            return (Task<global::BradaRio.Models.PhysicalGroupPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.SettingsPageModel> GetSettings()
        {
            // Parameterless call. The empty array and the empty Type list must stay in step with
            // the interface's zero parameters.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetSettings", new Type[] {  });
            return (Task<global::BradaRio.Models.SettingsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<IList<global::BradaRio.Models.FmcCommandModel>> GetFindMyCowCommandsBetweenDates(string activeAfter, string activeBefore)
        {
            // The two strings go in activeAfter, activeBefore order. They are passed exactly as
            // given.
            var arguments = new object[] { activeAfter, activeBefore };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetFindMyCowCommandsBetweenDates", new Type[] { typeof(string), typeof(string) });
            // The cast names IList rather than List because that is the declared return type of
            // the interface method.
            return (Task<IList<global::BradaRio.Models.FmcCommandModel>>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task PostNewFindMyCowCommands(IList<global::BradaRio.Models.FmcNewCommandModel> newCommands)
        {
            // Puts the caller's list into the array as-is. The Type list below uses the declared
            // IList<FmcNewCommandModel> type.
            var arguments = new object[] { newCommands };
            var func = requestBuilder.BuildRestResultFuncForMethod("PostNewFindMyCowCommands", new Type[] { typeof(IList<global::BradaRio.Models.FmcNewCommandModel>) });
            return (Task)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task PostNewFindMyCowCommandEvents(IList<global::BradaRio.Models.FmcCommandActionLogModel> events)
        {
            // Same pattern as PostNewFindMyCowCommands, but with the action log model list.
            var arguments = new object[] { events };
            var func = requestBuilder.BuildRestResultFuncForMethod("PostNewFindMyCowCommandEvents", new Type[] { typeof(IList<global::BradaRio.Models.FmcCommandActionLogModel>) });
            return (Task)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.FmcReasonDto> CreateFindMyCowCommandReason(string reason)
        {
            // The reason string is the only argument. The task result is the FmcReasonDto the
            // service sends back.
            var arguments = new object[] { reason };
            var func = requestBuilder.BuildRestResultFuncForMethod("CreateFindMyCowCommandReason", new Type[] { typeof(string) });
            return (Task<global::BradaRio.Models.FmcReasonDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<IList<global::BradaRio.Models.FmcReasonDto>> GetFindMyCowCommandReasons()
        {
            // Parameterless call returning an IList of reason DTOs.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetFindMyCowCommandReasons", new Type[] {  });
            return (Task<IList<global::BradaRio.Models.FmcReasonDto>>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task DeleteFindMyCowCommandReason(long id)
        {
            // The long id is boxed, and the Type list must say typeof(long) to match.
            var arguments = new object[] { id };
            var func = requestBuilder.BuildRestResultFuncForMethod("DeleteFindMyCowCommandReason", new Type[] { typeof(long) });
            return (Task)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.LinkableDevicesDto> GetLinkableDevicesPage(int page, int pagesize)
        {
            // The unfiltered overload of GetLinkableDevicesPage, picked by the (int, int) Type
            // list.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetLinkableDevicesPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.LinkableDevicesDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.LinkableDevicesDto> GetLinkableDevicesPage(string filter, int page, int pagesize)
        {
            // The filtered overload puts the string first, so the list (string, int, int) selects
            // it over the two-int version.
            var arguments = new object[] { filter, page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetLinkableDevicesPage", new Type[] { typeof(string), typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.LinkableDevicesDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<HttpResponseMessage> AcknowledgeNotifications(string installationId, global::BradaRio.Models.NotificationsList ids)
        {
            // installationId and the ids list object are packed in declared order.
            var arguments = new object[] { installationId, ids };
            var func = requestBuilder.BuildRestResultFuncForMethod("AcknowledgeNotifications", new Type[] { typeof(string), typeof(global::BradaRio.Models.NotificationsList) });
            // With HttpResponseMessage as the declared result, the caller receives the raw
            // response and checks its status and body itself. The message is disposable, so
            // whoever awaits it owns disposing it.
            return (Task<HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        public Task<global::BradaRio.Models.EndOfLifeDto> GetEndOfLifeStatus(string language)
        {
            // The language string is the only argument. It is passed on without any check.
            var arguments = new object[] { language };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetEndOfLifeStatus", new Type[] { typeof(string) });
            return (Task<global::BradaRio.Models.EndOfLifeDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.CompaniesListModel> global::BradaRio.Services.IIBradaRioService.GetCompanies()
        {
            // The explicit interface implementations start here. Calls made through an
            // IIBradaRioService reference land on these methods, not on the public ones above, so
            // a change to one copy has to be made to both.
            var arguments = new object[] {  };
            // Uses the same name and empty Type list as the public GetCompanies, so both copies
            // resolve to the same interface method.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetCompanies", new Type[] {  });
            // Casts to the same task type as the public version. A mismatch here would only show
            // up for callers that use the interface.
            return (Task<global::BradaRio.Models.CompaniesListModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.AnimalPageModel> global::BradaRio.Services.IIBradaRioService.GetAnimalPage(int page, int pagesize)
        {
            // Interface-side copy of GetAnimalPage. Page and pagesize must keep the same order as
            // in the public copy.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.AnimalPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.LinkedAnimalsPageModel> global::BradaRio.Services.IIBradaRioService.GetLinkedAnimalPage(string filter, int page, int pagesize, bool showAnimalName)
        {
            // Interface-side copy of the filtered GetLinkedAnimalPage. The four-type list below is
            // what keeps it apart from the next overload.
            var arguments = new object[] { filter, page, pagesize, showAnimalName };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetLinkedAnimalPage", new Type[] { typeof(string), typeof(int), typeof(int), typeof(bool) });
            return (Task<global::BradaRio.Models.LinkedAnimalsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.LinkedAnimalsPageModel> global::BradaRio.Services.IIBradaRioService.GetLinkedAnimalPage(int page, int pagesize, bool showAnimalName)
        {
            // Interface-side copy of the unfiltered GetLinkedAnimalPage, selected by its
            // three-type list.
            var arguments = new object[] { page, pagesize, showAnimalName };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetLinkedAnimalPage", new Type[] { typeof(int), typeof(int), typeof(bool) });
            return (Task<global::BradaRio.Models.LinkedAnimalsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.AnimalPageModel> global::BradaRio.Services.IIBradaRioService.GetModifiedAnimalPage(int page, int pagesize, string modifiedSince)
        {
            // modifiedSince is passed unchanged, the same as in the public copy.
            var arguments = new object[] { page, pagesize, modifiedSince };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetModifiedAnimalPage", new Type[] { typeof(int), typeof(int), typeof(string) });
            return (Task<global::BradaRio.Models.AnimalPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.SecurityPageModel> global::BradaRio.Services.IIBradaRioService.GetSecurity()
        {
            // Parameterless interface copy. The empty arrays match the interface method's zero
            // parameters.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetSecurity", new Type[] {  });
            return (Task<global::BradaRio.Models.SecurityPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.AlertPageModel> global::BradaRio.Services.IIBradaRioService.GetAlertPage(int page, int pagesize)
        {
            // Interface copy of GetAlertPage, packing page and pagesize positionally.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAlertPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.AlertPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<string> global::BradaRio.Services.IIBradaRioService.GetAlertPageRaw(int page, int pagesize)
        {
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAlertPageRaw", new Type[] { typeof(int), typeof(int) });
            // Interface copy of the text-returning variant. The cast to Task<string> matches its
            // declared result.
            return (Task<string>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.TransitionAlertPageModel> global::BradaRio.Services.IIBradaRioService.GetTransitionAlertPage(int page, int pagesize)
        {
            // Interface copy of GetTransitionAlertPage, with the same positional packing.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetTransitionAlertPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.TransitionAlertPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.GroupAlertsPageModel> global::BradaRio.Services.IIBradaRioService.GetGroupAlertPage(int page, int pagesize)
        {
            // Interface copy of GetGroupAlertPage.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetGroupAlertPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.GroupAlertsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.ActionAlertsPageModel> global::BradaRio.Services.IIBradaRioService.GetActionAlertPage(int page, int pagesize)
        {
            // Interface copy of GetActionAlertPage.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetActionAlertPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.ActionAlertsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task global::BradaRio.Services.IIBradaRioService.CreateActionAlerts(IList<global::BradaRio.Models.ActionAlertCreatedModel> alertActionCreatedCommands)
        {
            // The caller's list is stored by reference, the same as in the public
            // CreateActionAlerts.
            var arguments = new object[] { alertActionCreatedCommands };
            var func = requestBuilder.BuildRestResultFuncForMethod("CreateActionAlerts", new Type[] { typeof(IList<global::BradaRio.Models.ActionAlertCreatedModel>) });
            // Plain Task: completion or failure only, with no response value.
            return (Task)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.DevicePageModel> global::BradaRio.Services.IIBradaRioService.GetSystemStatusPage(int page, int pagesize)
        {
            // Interface copy of GetSystemStatusPage.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetSystemStatusPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.DevicePageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.DevicePageModel> global::BradaRio.Services.IIBradaRioService.GetModifiedSystemStatusPage(int page, int pagesize, string modifiedSince)
        {
            // Interface copy of GetModifiedSystemStatusPage. The two ints come before the string.
            var arguments = new object[] { page, pagesize, modifiedSince };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetModifiedSystemStatusPage", new Type[] { typeof(int), typeof(int), typeof(string) });
            return (Task<global::BradaRio.Models.DevicePageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.ActivityV2PageModel> global::BradaRio.Services.IIBradaRioService.GetAnimalActivity(int animalId, string startDate, string endDate)
        {
            // Interface copy of GetAnimalActivity: an int id plus two date strings in declared
            // order.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalActivity", new Type[] { typeof(int), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.ActivityV2PageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.TemperaturePageModel> global::BradaRio.Services.IIBradaRioService.GetAnimalTemperature(int animalId, string startDate, string endDate)
        {
            // Interface copy of GetAnimalTemperature.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalTemperature", new Type[] { typeof(int), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.TemperaturePageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<List<global::BradaRio.Models.CowTransitionPeriodPageModel>> global::BradaRio.Services.IIBradaRioService.GetAnimalTransitionPeriod(int animalId, string startDate, string endDate)
        {
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalTransitionPeriod", new Type[] { typeof(int), typeof(string), typeof(string) });
            // The cast to a List result type has to match the interface return type exactly.
            return (Task<List<global::BradaRio.Models.CowTransitionPeriodPageModel>>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.CowNutritionPageModel> global::BradaRio.Services.IIBradaRioService.GetAnimalNutrition(int animalId, string startDate, string endDate)
        {
            // Interface copy of GetAnimalNutrition.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalNutrition", new Type[] { typeof(int), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.CowNutritionPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.AnimalModel> global::BradaRio.Services.IIBradaRioService.GetAnimal(int animalId)
        {
            // Interface copy of GetAnimal, with a one-element array.
            var arguments = new object[] { animalId };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimal", new Type[] { typeof(int) });
            return (Task<global::BradaRio.Models.AnimalModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.BehaviourPageModel> global::BradaRio.Services.IIBradaRioService.GetAnimalBehaviour(int animalId, string startDate, string endDate)
        {
            // Interface copy of GetAnimalBehaviour.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalBehaviour", new Type[] { typeof(int), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.BehaviourPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.BehaviourPageModel> global::BradaRio.Services.IIBradaRioService.GetAnimalBehaviourByHour(int animalId, string startDate, string endDate)
        {
            // Interface copy of GetAnimalBehaviourByHour. The method name alone separates it from
            // GetAnimalBehaviour.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalBehaviourByHour", new Type[] { typeof(int), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.BehaviourPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.AnimalModel> global::BradaRio.Services.IIBradaRioService.LinkCowToSensor(int animalId, string macAddress)
        {
            // Interface copy of LinkCowToSensor. The id comes before the macAddress string.
            var arguments = new object[] { animalId, macAddress };
            var func = requestBuilder.BuildRestResultFuncForMethod("LinkCowToSensor", new Type[] { typeof(int), typeof(string) });
            return (Task<global::BradaRio.Models.AnimalModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.AnimalModel> global::BradaRio.Services.IIBradaRioService.DelinkCow(int animalId)
        {
            // Interface copy of DelinkCow.
            var arguments = new object[] { animalId };
            var func = requestBuilder.BuildRestResultFuncForMethod("DelinkCow", new Type[] { typeof(int) });
            return (Task<global::BradaRio.Models.AnimalModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Core.Models.NotificationSettingsDto> global::BradaRio.Services.IIBradaRioService.PostNotificationSettings(global::BradaRio.Core.Models.NotificationSettingsDto body)
        {
            // Interface copy of PostNotificationSettings. The DTO is stored by reference.
            var arguments = new object[] { body };
            var func = requestBuilder.BuildRestResultFuncForMethod("PostNotificationSettings", new Type[] { typeof(global::BradaRio.Core.Models.NotificationSettingsDto) });
            return (Task<global::BradaRio.Core.Models.NotificationSettingsDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task global::BradaRio.Services.IIBradaRioService.PutNotificationSettings(string installationId, global::BradaRio.Core.Models.NotificationSettingsDto body)
        {
            // Interface copy of PutNotificationSettings. installationId comes first, then the
            // body.
            var arguments = new object[] { installationId, body };
            var func = requestBuilder.BuildRestResultFuncForMethod("PutNotificationSettings", new Type[] { typeof(string), typeof(global::BradaRio.Core.Models.NotificationSettingsDto) });
            return (Task)func(Client, arguments);
        }

        /// <inheritdoc />
        Task global::BradaRio.Services.IIBradaRioService.DeleteNotificationSettings(string installationId)
        {
            // Interface copy of DeleteNotificationSettings.
            var arguments = new object[] { installationId };
            var func = requestBuilder.BuildRestResultFuncForMethod("DeleteNotificationSettings", new Type[] { typeof(string) });
            return (Task)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.NutritionPageModel> global::BradaRio.Services.IIBradaRioService.GetNutritionByHour(long groupId, string startDate, string endDate)
        {
            // Interface copy of GetNutritionByHour. typeof(long) must match the long groupId.
            var arguments = new object[] { groupId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetNutritionByHour", new Type[] { typeof(long), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.NutritionPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.NutritionPageModel> global::BradaRio.Services.IIBradaRioService.GetNutritionByDay(long groupId, string startDate, string endDate)
        {
            // Interface copy of GetNutritionByDay.
            var arguments = new object[] { groupId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetNutritionByDay", new Type[] { typeof(long), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.NutritionPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.GroupEventsPageModel> global::BradaRio.Services.IIBradaRioService.GetGroupEvents(long groupId, string startDate, string endDate)
        {
            // Interface copy of GetGroupEvents.
            var arguments = new object[] { groupId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetGroupEvents", new Type[] { typeof(long), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.GroupEventsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.CowEventsPageModel> global::BradaRio.Services.IIBradaRioService.GetAnimalEvents(long animalId, string startDate, string endDate)
        {
            // Interface copy of GetAnimalEvents. The id is a long here.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalEvents", new Type[] { typeof(long), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.CowEventsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.GroupEventsPageModel> global::BradaRio.Services.IIBradaRioService.GetAnimalGroupEvents(long animalId, string startDate, string endDate)
        {
            // Interface copy of GetAnimalGroupEvents.
            var arguments = new object[] { animalId, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAnimalGroupEvents", new Type[] { typeof(long), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.GroupEventsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.BehaviorAroundEventPageModel> global::BradaRio.Services.IIBradaRioService.GetBehaviorAroundEvent(string eventName, string startDate, string endDate)
        {
            // Interface copy of GetBehaviorAroundEvent. Three strings, with order as the only
            // thing that separates them.
            var arguments = new object[] { eventName, startDate, endDate };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetBehaviorAroundEvent", new Type[] { typeof(string), typeof(string), typeof(string) });
            return (Task<global::BradaRio.Models.BehaviorAroundEventPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<List<global::BradaRio.Models.GroupModel>> global::BradaRio.Services.IIBradaRioService.GetGroups()
        {
            // Interface copy of GetGroups.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetGroups", new Type[] {  });
            return (Task<List<global::BradaRio.Models.GroupModel>>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.PhysicalGroupPageModel> global::BradaRio.Services.IIBradaRioService.GetPhysicalGroups()
        {
            // Interface copy of GetPhysicalGroups.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetPhysicalGroups", new Type[] {  });
            return (Task<global::BradaRio.Models.PhysicalGroupPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.SettingsPageModel> global::BradaRio.Services.IIBradaRioService.GetSettings()
        {
            // Interface copy of GetSettings.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetSettings", new Type[] {  });
            return (Task<global::BradaRio.Models.SettingsPageModel>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<IList<global::BradaRio.Models.FmcCommandModel>> global::BradaRio.Services.IIBradaRioService.GetFindMyCowCommandsBetweenDates(string activeAfter, string activeBefore)
        {
            // Interface copy of GetFindMyCowCommandsBetweenDates. activeAfter comes before
            // activeBefore.
            var arguments = new object[] { activeAfter, activeBefore };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetFindMyCowCommandsBetweenDates", new Type[] { typeof(string), typeof(string) });
            return (Task<IList<global::BradaRio.Models.FmcCommandModel>>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task global::BradaRio.Services.IIBradaRioService.PostNewFindMyCowCommands(IList<global::BradaRio.Models.FmcNewCommandModel> newCommands)
        {
            // Interface copy of PostNewFindMyCowCommands. The list is stored by reference.
            var arguments = new object[] { newCommands };
            var func = requestBuilder.BuildRestResultFuncForMethod("PostNewFindMyCowCommands", new Type[] { typeof(IList<global::BradaRio.Models.FmcNewCommandModel>) });
            return (Task)func(Client, arguments);
        }

        /// <inheritdoc />
        Task global::BradaRio.Services.IIBradaRioService.PostNewFindMyCowCommandEvents(IList<global::BradaRio.Models.FmcCommandActionLogModel> events)
        {
            // Interface copy of PostNewFindMyCowCommandEvents.
            var arguments = new object[] { events };
            var func = requestBuilder.BuildRestResultFuncForMethod("PostNewFindMyCowCommandEvents", new Type[] { typeof(IList<global::BradaRio.Models.FmcCommandActionLogModel>) });
            return (Task)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.FmcReasonDto> global::BradaRio.Services.IIBradaRioService.CreateFindMyCowCommandReason(string reason)
        {
            // Interface copy of CreateFindMyCowCommandReason.
            var arguments = new object[] { reason };
            var func = requestBuilder.BuildRestResultFuncForMethod("CreateFindMyCowCommandReason", new Type[] { typeof(string) });
            return (Task<global::BradaRio.Models.FmcReasonDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<IList<global::BradaRio.Models.FmcReasonDto>> global::BradaRio.Services.IIBradaRioService.GetFindMyCowCommandReasons()
        {
            // Interface copy of GetFindMyCowCommandReasons.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetFindMyCowCommandReasons", new Type[] {  });
            return (Task<IList<global::BradaRio.Models.FmcReasonDto>>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task global::BradaRio.Services.IIBradaRioService.DeleteFindMyCowCommandReason(long id)
        {
            // Interface copy of DeleteFindMyCowCommandReason, with a boxed long id.
            var arguments = new object[] { id };
            var func = requestBuilder.BuildRestResultFuncForMethod("DeleteFindMyCowCommandReason", new Type[] { typeof(long) });
            return (Task)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.LinkableDevicesDto> global::BradaRio.Services.IIBradaRioService.GetLinkableDevicesPage(int page, int pagesize)
        {
            // Interface copy of the unfiltered GetLinkableDevicesPage, picked by the (int, int)
            // Type list.
            var arguments = new object[] { page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetLinkableDevicesPage", new Type[] { typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.LinkableDevicesDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.LinkableDevicesDto> global::BradaRio.Services.IIBradaRioService.GetLinkableDevicesPage(string filter, int page, int pagesize)
        {
            // Interface copy of the filtered GetLinkableDevicesPage, picked by the (string, int,
            // int) Type list.
            var arguments = new object[] { filter, page, pagesize };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetLinkableDevicesPage", new Type[] { typeof(string), typeof(int), typeof(int) });
            return (Task<global::BradaRio.Models.LinkableDevicesDto>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<HttpResponseMessage> global::BradaRio.Services.IIBradaRioService.AcknowledgeNotifications(string installationId, global::BradaRio.Models.NotificationsList ids)
        {
            var arguments = new object[] { installationId, ids };
            var func = requestBuilder.BuildRestResultFuncForMethod("AcknowledgeNotifications", new Type[] { typeof(string), typeof(global::BradaRio.Models.NotificationsList) });
            // Interface copy returning the raw HttpResponseMessage. The caller owns it and
            // inspects it.
            return (Task<HttpResponseMessage>)func(Client, arguments);
        }

        /// <inheritdoc />
        Task<global::BradaRio.Models.EndOfLifeDto> global::BradaRio.Services.IIBradaRioService.GetEndOfLifeStatus(string language)
        {
            // Interface copy of GetEndOfLifeStatus. The language string is passed unchanged.
            var arguments = new object[] { language };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetEndOfLifeStatus", new Type[] { typeof(string) });
            return (Task<global::BradaRio.Models.EndOfLifeDto>)func(Client, arguments);
        }
    }
}
}
#pragma warning restore
