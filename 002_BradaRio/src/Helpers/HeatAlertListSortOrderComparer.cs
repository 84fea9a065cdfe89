/*
 * Orders animals by heat alert time, newest first, and animals with equal times by animal number
 * ascending; every compared animal needs a non-null Alert.
 */
using System.Collections;
using System.Collections.Generic;
using BradaRio.Models;

namespace BradaRio.Helpers
{
    public class HeatAlertListSortOrderComparer : IComparer<AnimalModel>
    {
        public int Compare(AnimalModel x, AnimalModel y)
        {
            int result = Comparer.Default.Compare(y.Alert.HeatAlertDateTime, x.Alert.HeatAlertDateTime);

            if (result == 0)
                return Comparer.Default.Compare(x.AnimalNr, y.AnimalNr);

            return result;
        }
    }
}
