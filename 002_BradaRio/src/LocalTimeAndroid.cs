/*
 * Converts UTC to device-local time by looking up the default Java time zone's offset at that
 * instant's epoch milliseconds and adding it.
 */
using System;
using Java.Util;
using BradaRio.Utilities;

public class LocalTimeAndroid : ILocalTime
{
    private Java.Util.TimeZone _timezone = Java.Util.TimeZone.Default;
    private DateTime _javaStartDateTime = new DateTime(1970, 1, 1, 0, 0, 0);

    public DateTime ToLocalTime(DateTime utcDateTime)
    {
        TimeSpan javaTimeSpan = utcDateTime - _javaStartDateTime;
        double javaTimeStampMs = javaTimeSpan.TotalMilliseconds;
        // The offset accounts for daylight saving at that instant; for example, a return of
        // 3600000 adds one hour.
        int offset = _timezone.GetOffset((long) javaTimeStampMs);
        return utcDateTime.AddMilliseconds(offset);
    }
}
