/*
 * Adds string helpers: Format calls string.Format, and ToHighlightedString builds an Android
 * spannable copy of a string with each match of a search term in bold.
 */
using System;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;

namespace BradaRio.Utilities
{
    public static class SpannableStringExtensions
    {
        public static string Format(this string source, params object[] args)
        {
            return string.Format(source, args);
        }

        public static Java.Lang.ICharSequence ToHighlightedString(this string source, string highlight, StringComparison stringComparison)
        {
            SpannableStringBuilder ssb = new SpannableStringBuilder(source);
            // Each index from AllIndexesOf starts one bold span as long as the highlight; for
            // "cowcow" and "cow", indexes 0 and 3 bold characters 0–2 and 3–5.
            foreach (var i in StringExtensions.AllIndexesOf(source, highlight, stringComparison))
            {
                // InclusiveInclusive extends the bold to text inserted at either edge of a span.
                ssb.SetSpan(new StyleSpan(TypefaceStyle.Bold), i, i + highlight.Length, SpanTypes.InclusiveInclusive);
            }

            return ssb;
        }
    }
}
