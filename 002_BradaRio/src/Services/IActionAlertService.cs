/*
 * Removes, snoozes for a number of hours, or reactivates an alert by id and type string, each with
 * a remark and a nullable validity flag.
 */
using System.Threading.Tasks;

namespace BradaRio.Services
{
    public interface IActionAlertService
    {
        Task RemoveAlertAsync(long alertId, string alertType, string remark, bool? validAlert);

        Task SnoozeAlertAsync(long alertId, string alertType, string remark, int snoozingHours, bool? validAlert);

        Task ReactivateAlertAsync(long alertId, string alertType, string remark, bool? validAlert);
    }
}
