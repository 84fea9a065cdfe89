/*
 * Records a user's delete, snooze or reactivate action on an alert. The three public methods
 * differ only in the Action and SnoozeEnd they put into an ActionAlertCreatedModel. Each passes it
 * to CreateActionAlert, which sends it to the remote API, then upserts the local row, then
 * publishes that row. If the remote call throws, the local table and subscribers are left
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BradaRio.Enums;
using BradaRio.Models;

namespace BradaRio.Services
{
    public class ActionAlertService : IActionAlertService
	{
		private readonly IBradaRioApiServiceFactory _api;
		private readonly PeriodicWebserviceCall _periodicWebserviceCall;

		public ActionAlertService(IBradaRioApiServiceFactory api, PeriodicWebserviceCall periodicWebserviceCall)
		{
			_api = api;
			_periodicWebserviceCall = periodicWebserviceCall;
		}

		public async Task RemoveAlertAsync(long alertId, string alertType, string remark, bool? validAlert)
		{
			// A deleted alert gets DateTime.MaxValue as snooze end, so its snooze end is later
			// than any real time.
			var data = new ActionAlertCreatedModel
			{
				AlertId = alertId,
				AlertType = alertType,
				Action = ActionAlerts.Delete.ToString(),
				Remark = remark,
				SnoozeEnd = DateTime.MaxValue,
				ValidAlert = validAlert,
			};

			await CreateActionAlert(data);
		}

		public async Task SnoozeAlertAsync(long alertId, string alertType, string remark, int snoozingHours, bool? validAlert)
		{
			// For example, 8 hours requested at 10:00 UTC gives a snooze end of 18:00 UTC.
			var data = new ActionAlertCreatedModel
			{
				AlertId = alertId,
				AlertType = alertType,
				Action = ActionAlerts.Snooze.ToString(),
				Remark = remark,
				SnoozeEnd = DateTime.UtcNow.AddHours(snoozingHours),
				ValidAlert = validAlert,
			};

			await CreateActionAlert(data);
		}

		public async Task ReactivateAlertAsync(long alertId, string alertType, string remark, bool? validAlert)
		{
			// SnoozeEnd is not set here, so the model keeps its default for that property.
			var data = new ActionAlertCreatedModel
			{
				AlertId = alertId,
				AlertType = alertType.ToString(),
				Action = ActionAlerts.Reactivate.ToString(),
				Remark = remark,
				ValidAlert = validAlert,
			};

			await CreateActionAlert(data);
		}

		private async Task CreateActionAlert(ActionAlertCreatedModel aacm)
		{
			var service = await _api.GetInstance();
			// ConfigureAwait(false) means the local write and the notification below may run on a
			// thread-pool thread instead of the caller's context.
			await service.CreateActionAlerts(new List<ActionAlertCreatedModel>() { aacm }).ConfigureAwait(false);

			var alert = UpdateLocalDb(aacm);

			_periodicWebserviceCall.ActionAlertsUpdated.OnNext(alert);
		}

		/// <summary>
		/// Looks the row up by the (AlertId, AlertType) pair. An existing row is reused so
		/// InsertOrReplace overwrites it; otherwise a new one is created. DateCreated is stamped
		/// with local UTC time and ByUserCreatedId is set to 0.
		/// </summary>
		private ActionAlertModel UpdateLocalDb(ActionAlertCreatedModel aacm)
		{
			var alert = Database.Connection
								.Table<ActionAlertModel>()
								.FirstOrDefault(aa => aa.AlertId == aacm.AlertId && aa.AlertType == aacm.AlertType);
			if (alert == null)
			{
				alert = new ActionAlertModel();
			}

			alert.AlertId = aacm.AlertId;
			alert.AlertType = aacm.AlertType;
			alert.Action = aacm.Action;
			alert.Remark = aacm.Remark;

			alert.DateCreated = DateTime.UtcNow;
			alert.ByUserCreatedId = 0;

			alert.SnoozeEnd = aacm.SnoozeEnd;
			alert.ValidAlert = aacm.ValidAlert;
			Database.Connection.InsertOrReplace(alert);

			return alert;
		}
	}
}
