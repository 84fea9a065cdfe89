/*
 * Describes one animal as received in server JSON and stored in the SQLite table animals, keyed by
 * Id. The members marked Ignore stay out of the table. They either hold links set elsewhere
 * (group, device, alert and transition alert) or derive display values on read: image names, age
 * text, days in milk, fertility text and the latest alert time. The BiologicalGroup codes "D", "J"
 * and "M" drive IsDry, IsYoung and IsMilking, and "D" also decides whether days in milk is
 * computed. DeviceIdConverter maps a long to and from a hexadecimal string.
 */
using System;
using Newtonsoft.Json;
using System.ComponentModel;
using SQLite;
using BradaRio.Enums;
using ReactiveUI;
using BradaRio.Utilities;
using BradaRio.Translations;

namespace BradaRio.Models
{
    [Localizable(false)]
    [Table("animals")]
    public class AnimalModel : ReactiveObject
    {
        [PrimaryKey]
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("registrationNr")]
        public string RegistrationNr { get; set; }

        [JsonProperty("animalNr")]
        public int? AnimalNr { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("birthDate")]
        public DateTime? DateOfBirth { get; set; }

        [JsonProperty("biologicalGroup")]
        public String BiologicalGroup { get; set; }

        [JsonProperty("physicalGroupId")] public long? Group { get; set; }

        [JsonProperty("lactationNr")] public long? LactationNr { get; set; }

        [JsonProperty("lactationValue")] public long? LactationValue { get; set; }

        [JsonProperty("numberOfInseminations")] public long? NumberOfInseminations { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("status")]
        public CowStatus Status { get; set; }

        [JsonProperty("externalId")]
        public string ExternalId { get; set; }

        [JsonProperty("daysInLactation")]
        public int? DaysInMilk { get; set; }

        /// <summary>
        /// Computes days in milk on the client rather than using the server's DaysInMilk.
        /// </summary>
        [Ignore]
        public int? DaysInMilkClientCalc
        {
            get { 
                // Any group other than "D", a null group included, is computed; a dry animal
                // yields null.
                if (BiologicalGroup != "D")
                {
                    // Subtracts LastCalvingDate from the local time returned by
                    // ToLocalTimeWrapper; a null calving date makes both the difference and the
                    // result null.
                    double? daysInMilk = (DateTime.UtcNow.ToLocalTimeWrapper() - LastCalvingDate)?.TotalDays;
                    // The cast truncates toward zero, so 12.9 days becomes 12.
                    return (int?)daysInMilk;
                }

                return null;
            }
        }

        [JsonProperty("fertilityStatus")]
        public FertilityStatus FertilityStatus { get; set; }

        [JsonProperty("dateLastFertilityEvent")]
        public DateTime? DateLastFertilityEvent { get; set; }

        [JsonProperty("dateImpregnation")]
        public DateTime? DateImpregnation { get; set; }

        [JsonProperty("lastInseminationDate")]
        public DateTime? LastInseminationDate { get; set; }

        [JsonProperty("lastHeatDate")]
        public DateTime? LastHeatDate { get; set; }

        [JsonProperty("lastCalvingDate")]
        public DateTime? LastCalvingDate { get; set; }

        [JsonProperty("pregnancyDate")]
        public DateTime? PregnancyDate { get; set; }

        [JsonProperty("expectedCalvingDate")] public DateTime? ExpectedCalvingDate { get; set; }

        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty("dateModified")]
        public DateTime? DateModified { get; set; }

        [JsonProperty("ruminatingMinutes")]
        public int? RuminatingMinutes { get; set; }

        [JsonProperty("previousRuminatingMinutes")]
        public int? PreviousRuminatingMinutes { get; set; }

        [JsonProperty("eatingMinutes")]
        public int? EatingMinutes { get; set; }

        [JsonProperty("previousEatingMinutes")]
        public int? PreviousEatingMinutes { get; set; }

        [JsonProperty("sireName")]
        public string SireName { get; set; }

        [JsonProperty("fertilityInsightsStatus")]
        public FertilityInsightsStatus? FertilityInsightsStatus { get; set; }

        [JsonProperty("expectedCalvingInterval")]
        public int? ExpectedCalvingInterval { get; set; }

        [Ignore]
        public GroupModel CustomGroup { get; set; }

        [Ignore]
        public DeviceModel Device { get; set; }

        [Ignore]
        public string GenderImagePath
        {
            get
            {
                // Gender is compared exactly, so "f" or null also fall through to the male image.
                if (Gender == "F")
                    return "Female.png";

                // default image when sex of animal not stored (ex: gender = M).
                return "Male.png";
            }
        }

        [Ignore]
        public string StatusImagePath
        {
            get
            {
                // Only Actief gets the active image; every other status shows the unknown one.
                if (Status == CowStatus.Actief)
                    return "ActiveStatus.png";

                return "UnknownStatus.png";
            }
        }

        [Ignore]
        public bool IsDry => BiologicalGroup == "D";
        [Ignore]
        public bool IsYoung => BiologicalGroup == "J";
        [Ignore]
        public bool IsMilking => BiologicalGroup == "M";

        [Ignore]
        public string PhysicalGroupName { get; set; }

        [Ignore]
        public string Age
        {
            get
            {
                if (DateOfBirth == null)
                    return null;

                Age age = new Age(DateOfBirth.Value);

                // Builds years, a dot, then the months padded to two digits, e.g. 3 years 5 months
                // gives "3.05".
                return $"{age.Years}.{age.Months,2:D2}";
            }
        }

        [Ignore]
        public string DaysSinceLastFertilityEventString
        {
            get
            {
                if (DateLastFertilityEvent.HasValue)
                {
                    // Compares calendar dates only, so an event late yesterday counts as one day;
                    // an event date in the future gives a negative count.
                    int dayDiffernce = (DateTime.UtcNow.ToLocalTimeWrapper().Date - DateLastFertilityEvent.Value.Date).Days;

                    return string.Format(Translations.Translations.DaysAgo, dayDiffernce);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Builds three lines: the status description, the event date as dd/MMM/yyyy, then the
        /// days-ago text; a missing date leaves the last two lines empty.
        /// </summary>
        [Ignore]
        public string FertilityStatusText => $"{FertilityStatus.GetDescription()}\n{DateLastFertilityEvent:dd/MMM/yyyy}\n" +
                $"{DaysSinceLastFertilityEventString}";

        [Ignore]
        public string FertilityInsightsStatusText
        {
            get
            {
                if (FertilityInsightsStatus == null)
                    return null;

                var description = FertilityInsightsStatus.GetDescription();

                // Only PregnantProbability has the days since the last insemination appended, and
                // only when that date is known.
                if (FertilityInsightsStatus == BradaRio.Enums.FertilityInsightsStatus.PregnantProbability)
                {
                    if (LastInseminationDate != null)
                    {
                        description = $"{description}: {AnimalModelExtension.DaysSinceLastInseminationDate(this)} {Translations.Translations.Days}";
                    }
                }

                return description;
            }
        }

        /// <summary>
        /// Picks the later of the two alert times. Nullable.Compare ranks null below any value, so
        /// a missing time loses, and when the times are equal or both null the transition alert's
        /// value is returned. E.g. an alert at 10:00 and a transition alert at 09:00 return 10:00.
        /// </summary>
        [Ignore]
        public DateTime? LastAlertDateTime => Nullable.Compare(Alert?.AlertDateTime, TransitionAlert?.LastAlertDate) > 0 ? Alert?.AlertDateTime : TransitionAlert?.LastAlertDate;

        [Ignore]
        public AlertModel Alert { get; set; }

        [Ignore]
        public TransitionAlertModel TransitionAlert { get; set; }
    }

    /// <summary>
    /// Json.NET converter between a long and a hexadecimal string; CanConvert accepts only long.
    /// </summary>
    public class DeviceIdConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var longValue = (long)value;

            // Writes 16 upper-case hex digits, zero-padded, so 255 becomes "00000000000000FF".
            writer.WriteValue(string.Format("{0:X16}", longValue));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A token that is not a string, such as a JSON number, also becomes null here.
            var value = reader.Value as string;

            if (value == null)
            {
                return null;
            }

            try
            {
                // Drops the first character and parses the rest as hex, so "X00FF" reads as 255; a
                // one-character string or non-hex text throws FormatException, which is caught
                // below.
                return Int64.Parse(value.Substring(1), System.Globalization.NumberStyles.HexNumber);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(long);
        }
    }
}
