/*
 * Orders strings so that integers come first in numeric order, followed by all other strings in
 * Comparer.Default order.
 */
using System.Collections;
using System.Collections.Generic;

namespace BradaRio.Helpers
{
    public class NumericBeforeAlphanumericComparer : IComparer<string>
    {
        /// <summary>
        /// Scratch values for the current Compare call; they are reset or overwritten at the start
        /// of every call.
        /// </summary>
        private bool _leftIsNumber;
        private bool _rightIsNumber;
        private int _leftNum;
        private int _rightNum;

        public virtual int Compare(string left, string right)
        {
            _leftIsNumber = false;
            _rightIsNumber = false;

            if (int.TryParse(left, out _leftNum))
            {
                _leftIsNumber = true;
            }

            if (int.TryParse(right, out _rightNum))
            {
                _rightIsNumber = true;
            }

            // Example: "9", "10" and "A" sort as 9, 10, A, whereas plain string order would put
            // "10" before "9".
            if (_leftIsNumber && _rightIsNumber)
            {
                return Comparer.Default.Compare(_leftNum, _rightNum);
            }

            if (!_leftIsNumber && !_rightIsNumber)
            {
                 return Comparer.Default.Compare(left, right);
            }

            if (_leftIsNumber)
            {
                return -1;
            }

            return 1;
        }
    }
}
