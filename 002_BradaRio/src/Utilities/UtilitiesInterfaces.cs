/*
 * Groups small platform abstractions: notification permission and channel queries, a disposal
 * event, UTC-to-local time conversion, and orderings for a cow list.
 */
using System;
namespace BradaRio.Utilities;

public interface INativeNotifications
{
    bool UsingAndroidNotificationChannels();
    
    void ShowAndroidNotificationSettings();
    void ShowAndroidNotificationChannelSettings(string channelId);
    /// <summary>
    /// The nullable result allows a third, undetermined answer besides enabled and disabled.
    /// </summary>
    bool? IsNotificationChannelEnabled(string channelId);
    bool? AreNotificationsEnabled();
}

public interface IDisposedCallback
{
    event EventHandler Disposed;
}

public interface ILocalTime
{
    DateTime ToLocalTime(DateTime utcDateTime);
}

public enum FindMyCowOrderTypes
{
    AnimalNr,
    AnimalGroup,
    Distance
}
