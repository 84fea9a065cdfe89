/*
 * Sorts physical groups by Name with one shared NumericBeforeAlphanumericComparer, so a name like
 * "2" precedes "10" and both precede text names.
 */
using System.Collections.Generic;
using BradaRio.Models;

namespace BradaRio.Helpers
{
    public class PhysicalGroupModelNameComparer : IComparer<PhysicalGroupModel>
    {
        private static NumericBeforeAlphanumericComparer _nameComparer = new NumericBeforeAlphanumericComparer();

        public int Compare(PhysicalGroupModel x, PhysicalGroupModel y)
        {
            return _nameComparer.Compare(x.Name, y.Name);
        }
    }
}
