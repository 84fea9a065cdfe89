/*
 * Sorts group alerts either newest alert first or by group name, each using the other key to break
 * ties. GroupAlertListSortOrderComparer holds the chosen column and delegates to the Compare
 * extension without a further tie-break.
 */
using System.Collections;
using System.Collections.Generic;
using BradaRio.Enums;
using BradaRio.Models;

namespace BradaRio.Helpers
{
    public static class GroupAlertModelExtensions
    {
        public static int Compare(this GroupAlertModel left, GroupAlertModel right, OrderColumnGroupAlerts column)
        {
            var match = 0;
            switch (column)
            {
                case OrderColumnGroupAlerts.LastAlertDate:
                    // Negated so the latest alert date comes first; a missing Group is compared as
                    // a null name.
                    match = -Comparer.Default.Compare(left.LastAlertDate, right.LastAlertDate);
                    if (match == 0)
                    {
                        match = NaturalStringComparer.Instance.Compare(left.Group?.Name, right.Group?.Name);
                    }
                    return match;
                case OrderColumnGroupAlerts.Group:
                    match = NaturalStringComparer.Instance.Compare(left.Group?.Name, right.Group?.Name);
                    if (match == 0)
                    {
                        match = -Comparer.Default.Compare(left.LastAlertDate, right.LastAlertDate);
                    }
                    return match;
                default:
                    // Unknown columns make every pair equal, so the order is left to the sort
                    // algorithm.
                    return 0;
            }
        }
    }
    
    public class GroupAlertListSortOrderComparer : IComparer<GroupAlertModel>
    {
        private readonly OrderColumnGroupAlerts _orderProperty;

        public GroupAlertListSortOrderComparer(OrderColumnGroupAlerts orderProperty)
        {
            _orderProperty = orderProperty;
        }

        public int Compare(GroupAlertModel x, GroupAlertModel y)
        {
            return x.Compare(y, _orderProperty);
        }
    }
}
