/*
 * Sorts action alerts by creation date newest first, by animal number, or by soonest snooze end.
 * RemovedAlertListSortOrderComparer adds animal number as a tie-break for the other columns, and
 * the animal-number comparison itself falls back to creation date, newest first.
 */
using System.Collections;
using System.Collections.Generic;
using BradaRio.Enums;
using BradaRio.Models;

namespace BradaRio.Helpers
{
    public static class ActionAlertModelExtensions
    {
        public static int Compare(this ActionAlertModel left, ActionAlertModel right, OrderColumnRemovedAlerts column)
        {
            switch (column)
            {
                case OrderColumnRemovedAlerts.DateCreated:
                    return -Comparer.Default.Compare(left.DateCreated, right.DateCreated);
                case OrderColumnRemovedAlerts.AnimalNr:
                    // A missing Animal gives a null number, which sorts before any real number.
                    var match = Comparer.Default.Compare(left.Animal?.AnimalNr, right.Animal?.AnimalNr);
                    if (match == 0)
                    {
                        match = -Comparer.Default.Compare(left.DateCreated, right.DateCreated);
                    }
                    return match;
                case OrderColumnRemovedAlerts.SnoozeEnd:
                    return Comparer.Default.Compare(left.SnoozeEnd, right.SnoozeEnd);
                default:
                    return 0;
            }
        }
    }

    public class RemovedAlertListSortOrderComparer : IComparer<ActionAlertModel>
    {
        private readonly OrderColumnRemovedAlerts _orderProperty;

        public RemovedAlertListSortOrderComparer(OrderColumnRemovedAlerts orderProperty)
        {
            _orderProperty = orderProperty;
        }

        public int Compare(ActionAlertModel x, ActionAlertModel y)
        {
            var match = x.Compare(y, _orderProperty);

            // For example, two alerts with the same SnoozeEnd are ordered by animal number; if
            // that also ties, they are ordered by DateCreated, newest first.
            if (match == 0 && _orderProperty != OrderColumnRemovedAlerts.AnimalNr)
            {
                match = x.Compare(y, OrderColumnRemovedAlerts.AnimalNr);
            }

            return match;
        }
    }
}
