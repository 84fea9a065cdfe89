/*
 * Orders animal lists by a chosen column, and clears alert dates that an active snooze covers. The
 * Compare extension maps each OrderColumn to one field comparison. AnimalListsSortOrderComparer
 * wraps that comparison as an IComparer and uses animal number as the tie-break.
 * ResetSnoozedAlerts checks the heat, health and transition alerts against a dictionary of action
 * alerts through IsAlertSnoozed.
 */
using System;
using System.Collections;
using BradaRio.Services;
using BradaRio.Views;
using System.Collections.Generic;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Utilities;
using Xamarin.Forms;

namespace BradaRio.Helpers
{
    public static class AnimalModelExtensions
    {
        /// <summary>
        /// Comparer.Default puts a null before any non-null value. Columns not listed return 0, so
        /// every pair counts as equal.
        /// </summary>
        public static int Compare(this AnimalModel left, AnimalModel right, OrderColumn column)
        {
            switch (column)
            {
                case OrderColumn.AnimalNr:
                    return Comparer.Default.Compare(left.AnimalNr, right.AnimalNr);
                case OrderColumn.Name:
                    return Comparer.Default.Compare(left.Name, right.Name);
                case OrderColumn.Group:
                    return NaturalStringComparer.Instance.Compare(left.PhysicalGroupName, right.PhysicalGroupName);
                case OrderColumn.LastAlertDate:
                    // Negated so the latest alert comes first and animals without an alert date go
                    // last.
                    return -Comparer.Default.Compare(left.LastAlertDateTime, right.LastAlertDateTime);
                case OrderColumn.FertilityStatus:
                    return Comparer.Default.Compare(left.FertilityStatus, right.FertilityStatus);
                case OrderColumn.DaysInMilk:
                    return Comparer.Default.Compare(left.DaysInMilk, right.DaysInMilk);
                case OrderColumn.DateOfBirth:
                    return Comparer.Default.Compare(left.DateOfBirth, right.DateOfBirth);
                case OrderColumn.DateLastFertilityEvent:
                    return Comparer.Default.Compare(left.DateLastFertilityEvent, right.DateLastFertilityEvent);
                case OrderColumn.LastHeatDate:
                    return Comparer.Default.Compare(left.LastHeatDate, right.LastHeatDate);
                case OrderColumn.LastCalvingDate:
                    return Comparer.Default.Compare(left.LastCalvingDate, right.LastCalvingDate);
                case OrderColumn.PregnancyDate:
                    return Comparer.Default.Compare(left.PregnancyDate, right.PregnancyDate);
                case OrderColumn.InseminationDate:
                    return Comparer.Default.Compare(left.LastInseminationDate, right.LastInseminationDate);
                case OrderColumn.HealthLevel:
                    // Right and left are swapped to put the highest level first; an animal without
                    // an Alert yields null and goes after those that have one.
                    return Comparer.Default.Compare(right.Alert?.HealthLevel, left.Alert?.HealthLevel);
                case OrderColumn.HeatLevel:
                    return Comparer.Default.Compare(right.Alert?.HeatLevel, left.Alert?.HeatLevel);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Changes the animal in place. IsAlertSnoozed returns true only for a non-null id, and
        /// that id is read through Alert or TransitionAlert, so the assignments below never meet a
        /// missing object.
        /// </summary>
        public static void ResetSnoozedAlerts(this AnimalModel animal, Dictionary<string, ActionAlertModel> actionAlerts)
        {
            if (IsAlertSnoozed(AlertType.Heat, animal.Alert?.LatestHeatAlertId, animal.Alert?.HeatAlertDateTime, actionAlerts))
            {
                animal.Alert.HeatAlertDateTime = null;
            }

            // Health alerts are keyed under HealthV2 or Health according to the flag, so the
            // lookup must use the matching type; a null Alert falls back to Health.
            var alertType = animal.Alert != null && animal.Alert.HealthAlertV2 == true
                ? AlertType.HealthV2
                : AlertType.Health;
            if (IsAlertSnoozed(alertType, animal.Alert?.LatestHealthAlertId, animal.Alert?.HealthAlertDateTime, actionAlerts))
            {
                animal.Alert.HealthAlertDateTime = null;
            }

            if (IsAlertSnoozed(AlertType.TransitionAlert, animal.TransitionAlert?.Id, animal.TransitionAlert?.LastAlertDate, actionAlerts))
            {
                animal.TransitionAlert.LastAlertDate = null;
            }
        }

        /// <summary>
        /// A match needs a stored action alert under the key with the same type name, an alert date
        /// before SnoozeEnd, and a SnoozeEnd not yet past in UTC; a null date makes the lifted
        /// comparison false.
        /// </summary>
        private static bool IsAlertSnoozed(AlertType alertType, long? alertId, DateTime? date, Dictionary<string, ActionAlertModel> actionAlerts)
        {
            if (alertId != null)
            {
                // The key joins the id and the type name, so id 42 with AlertType.Heat looks up
                // "42Heat".
                var actionAlert = actionAlerts.GetValue(alertId + alertType.ToString());
                if (actionAlert != null && actionAlert.AlertType == alertType.ToString() && date < actionAlert.SnoozeEnd && actionAlert.SnoozeEnd >= DateTime.UtcNow)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public class AnimalListsSortOrderComparer : IComparer<AnimalModel>
    {
        private readonly OrderColumn _orderProperty;

        public AnimalListsSortOrderComparer(OrderColumn orderProperty)
        {
            _orderProperty = orderProperty;
        }
        
        public int Compare(AnimalModel x, AnimalModel y)
        {
            var match = x.Compare(y, _orderProperty);

            // Rows that are equal on any other column are ordered by ascending animal number.
            if (match == 0 && _orderProperty != OrderColumn.AnimalNr)
            {
                match = x.Compare(y, OrderColumn.AnimalNr);
            }

            return match;
        }
    }
}
