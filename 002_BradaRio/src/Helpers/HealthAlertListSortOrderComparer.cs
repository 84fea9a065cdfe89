/*
 * Orders animals by health alert date, newest first (y and x are swapped for the descending
 * order), then by ascending animal number. Both animals need a non-null Alert, since it is read
 * unchecked.
 */
using System.Collections;
using BradaRio.Services;
using System.Collections.Generic;
using BradaRio.Enums;
using BradaRio.Models;
using Xamarin.Forms;

namespace BradaRio.Helpers
{
    public class HealthAlertListSortOrderComparer : IComparer<AnimalModel>
    {
        public int Compare(AnimalModel x, AnimalModel y)
        {
            var match = Comparer.Default.Compare(y.Alert.HealthAlertDateTime, x.Alert.HealthAlertDateTime);

            if (match != 0)
            {
                return match;
            }

            return Comparer.Default.Compare(x.AnimalNr, y.AnimalNr);
        }
    }
}
