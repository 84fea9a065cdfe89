// Stand-in for Mono.Android's Android.Text (spannable strings, Html, input types) and Android.Text.Style.
// Spans are kept with their text; the device shows the plain text.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
    }

    public interface IEditable : ISpannable
    {
        IEditable Insert(int where, string text);

        IEditable Delete(int st, int en);

        void Clear();
    }

    [Flags]
    public enum SpanTypes
    {
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
    }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string _text;

        /// <summary>
        /// A null source gives empty text here, while Android's SpannableString throws on null.
        /// </summary>
        public SpannableString(string source) => _text = source ?? "";

        /// <summary>The spans set on the text: (span, start, end).</summary>
        public List<(Java.Lang.Object What, int Start, int End)> Spans { get; } = new List<(Java.Lang.Object, int, int)>();

        public int Length() => _text.Length;

        public char CharAt(int index) => _text[index];

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > _text.Length || start > end)
            {
                throw new Java.Lang.IndexOutOfBoundsException($"setSpan ({start} ... {end}) ends beyond length {_text.Length}");
            }
            Spans.Add((what, start, end));
        }

        public override string ToString() => _text;
    }

    /// <summary>
    /// Unlike Android's SpannableStringBuilder, this one cannot be edited: it does not implement
    /// IEditable and has no insert, delete or append.
    /// </summary>
    public class SpannableStringBuilder : SpannableString
    {
        public SpannableStringBuilder(string text)
            : base(text)
        {
        }
    }

    public static class Html
    {
        /// <summary>The text of the HTML: tags dropped, entities decoded, white space collapsed.</summary>
        public static ISpanned FromHtml(string source) =>
            new SpannableString(Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(source ?? "", "<[^>]*>", "")), @"\s+", " "));
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public Java.Lang.ICharSequence Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }
}

namespace Android.Text.Style
{
    public class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(Android.Graphics.TypefaceStyle style) => Style = style;

        public Android.Graphics.TypefaceStyle Style { get; }
    }

    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Android.Graphics.Color color) => ForegroundColor = color;

        public Android.Graphics.Color ForegroundColor { get; }
    }
}
