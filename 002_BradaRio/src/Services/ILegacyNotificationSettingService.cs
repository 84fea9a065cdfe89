/*
 * Gives read-only access to a set of notification preferences, covering a time window, vibration
 * and two sound flags, and offers an asynchronous call that purges them.
 */
using System;
using System.Threading.Tasks;

namespace BradaRio.Services {

    public interface ILegacyNotificationSettingService
    {
        bool HasLegacySettings { get; }
        bool NotificationsTimeslotEnable { get; }
        TimeSpan NotificationsTimeslotStart { get; }
        TimeSpan NotificationsTimeslotEnd { get; }
        bool EnableVibration { get; }
        bool EnableSound { get; }
        bool EnableCowSound { get; }

        Task PurgeLegacySettings();
    }

}
