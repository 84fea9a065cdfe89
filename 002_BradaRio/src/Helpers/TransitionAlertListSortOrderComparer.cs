/*
 * Orders animals by transition alert date, newest first (y and x are swapped), then by ascending
 * animal number. Both animals need a non-null TransitionAlert, since it is read unchecked.
 */
using System.Collections;
using BradaRio.Services;
using System.Collections.Generic;
using BradaRio.Enums;
using BradaRio.Models;
using Xamarin.Forms;

namespace BradaRio.Helpers
{
    public class TransitionAlertListSortOrderComparer : IComparer<AnimalModel>
    {
        public int Compare(AnimalModel x, AnimalModel y)
        {
            var match = Comparer.Default.Compare(y.TransitionAlert.LastAlertDate, x.TransitionAlert.LastAlertDate);

            if (match != 0)
            {
                return match;
            }

            return Comparer.Default.Compare(x.AnimalNr, y.AnimalNr);
        }
    }
}
