/*
 * A time and optional-value pair read from JSON, plus ReducePoints, which buckets such points into
 * fixed hour intervals and aggregates each bucket.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class DateTimeValue
    {
        [JsonProperty("time")]
        public DateTime Time { get; set; }
        [JsonProperty("value")]
        public double? Value { get; set; }
    }
    
    public static class DateTimeValueExtensions
    {
        public static List<DateTimeValue> ReducePoints(this IEnumerable<DateTimeValue> points, DateTime startTime,
            int intervalInHours, Func<IGrouping<int, DateTimeValue>, double?> aggregateMethod)
        {
            // The bucket index truncates toward zero. With interval 4 from 00:00, a point at 09:30
            // gives 9.5 / 4, so bucket 2, stamped 08:00 plus 4 / 2, which is 10:00. The integer
            // division drops the half hour for odd intervals.
            return points
                .GroupBy(ms => (int)((ms.Time - startTime).TotalHours / intervalInHours))
                .Select(grouping => new DateTimeValue
                {
                    Time = startTime.AddHours(grouping.Key * intervalInHours + intervalInHours / 2),
                    Value = aggregateMethod(grouping)
                }).ToList();
        }
    }
}
