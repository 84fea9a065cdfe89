/*
 * Orders strings naturally by splitting each into runs of digits and runs of other non-space
 * characters, then comparing the runs pair by pair. Digit runs compare by numeric value and text
 * runs by the default comparer. Spaces are never captured, so they don't affect order. Nulls sort
 * before any string, and a shared lazily created instance sits beside the public constructor.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;
using System.Linq.Expressions;
using System.Collections;
using System.Collections.Generic;

namespace BradaRio.Helpers
{
    public class NaturalStringComparer : IComparer<string>
    {
        public NaturalStringComparer() { }

        public static NaturalStringComparer Instance { get { return instance ?? (instance = new NaturalStringComparer()); } }

        private static NaturalStringComparer instance;

        private static readonly Regex OnlyNumberRegex = new Regex("[0-9]+", RegexOptions.Compiled);

        /// <summary>
        /// Neither alternative matches a space, so "a 1" and "a1" both split into the runs "a" and
        /// "1".
        /// </summary>
        private static readonly Regex SplitRegex = new Regex("([0-9]+|[^0-9 ]+)", RegexOptions.Compiled);

        static bool IsNumber(string str)
        {
            // Each run is wholly digits or wholly non-digits, so finding any digit is enough to
            // tell its kind.
            return OnlyNumberRegex.IsMatch(str);
        }

        public virtual int Compare(string left, string right)
        {
            if (left == null && right != null)
            {
                return -1;
            }
            else if (left != null && right == null)
            {
                return 1;
            }
            else if (left == null && right == null)
            {
                return 0;
            }
            MatchCollection leftMatches = SplitRegex.Matches(left);
            MatchCollection rightMatches = SplitRegex.Matches(right);
            // Only the runs both strings share are compared here; a tie over that prefix is
            // settled by run count below.
            int count = Math.Min(leftMatches.Count, rightMatches.Count);
            for (int i = 0; i < count; ++i)
            {
                var l = leftMatches[i];
                var r = rightMatches[i];

                var lIsNumber = IsNumber(l.Value);
                var rIsNumber = IsNumber(r.Value);

                if (lIsNumber && rIsNumber)
                {
                    // Digit runs of any length compare by length, then digit by digit.
                    // Leading zeros are dropped, so "007" and "7" compare equal here.
                    var lDigits = l.Value.TrimStart('0');
                    var rDigits = r.Value.TrimStart('0');
                    // For "file10" against "file9", the runs "10" and "9" have lengths 2 and 1, so
                    // "file10" sorts after.
                    var retVal = lDigits.Length != rDigits.Length
                        ? lDigits.Length.CompareTo(rDigits.Length)
                        : Math.Sign(string.CompareOrdinal(lDigits, rDigits));
                    if (retVal != 0)
                    {
                        return retVal;
                    }
                }
                else if (!lIsNumber && !rIsNumber)
                {
                    // Comparer.Default compares strings using the current culture, so text order
                    // can vary with culture.
                    var retVal = Comparer.Default.Compare(l.Value, r.Value);
                    if (retVal != 0)
                    {
                        return retVal;
                    }
                }
                else
                {
                    // At the same position a digit run sorts before a text run, so "1a" comes
                    // before "a1".
                    if (lIsNumber)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            // "file" has one run and "file2" two, so "file" sorts first.
            return Comparer.Default.Compare(leftMatches.Count, rightMatches.Count);
        }
    }
}
