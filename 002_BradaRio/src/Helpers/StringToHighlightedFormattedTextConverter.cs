/*
 * Builds a FormattedString that shows text with every case-insensitive occurrence of a search term
 * in bold. The term comes from an IProvidesHighlightSelector passed as converter parameter, alone
 * or inside a collection that may also hold a Label whose font size the bold spans copy. Convert
 * splits the text at the match positions into alternating plain and bold spans, and the shared
 * Instance serves both the Xamarin and ReactiveUI converter interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using BradaRio.Utilities;
using ReactiveUI;
using Splat;
using Xamarin.Forms;

namespace BradaRio.Helpers
{
    public class StringToHighlightedFormattedTextConverter : IValueConverter, IBindingTypeConverter, IEnableLogger
    {
        public static StringToHighlightedFormattedTextConverter Instance { get; } = new StringToHighlightedFormattedTextConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = null;
            if (value != null)
                text = value.ToString();
            if (string.IsNullOrWhiteSpace(text))
                return new FormattedString();
            IProvidesHighlightSelector highlightSelectorProvider = null;
            Label label = null;

            // In a parameter collection the last provider and the last Label found win; other
            // items are ignored.
            if (parameter is IEnumerable)
            {
                var parameters = parameter as IEnumerable;
                foreach (var singleParameter in parameters)
                {
                    if (singleParameter is IProvidesHighlightSelector)
                        highlightSelectorProvider = singleParameter as IProvidesHighlightSelector;
                    else if (singleParameter is Label)
                        label = singleParameter as Label;
                }
            }
            else if (parameter is IProvidesHighlightSelector)
            {
                highlightSelectorProvider = parameter as IProvidesHighlightSelector;
            }

            string highlightedText = null;
            if (highlightSelectorProvider != null)
                highlightedText = highlightSelectorProvider.HighlightSelector();

            var formattedString = new FormattedString();
            // With no provider or an empty term the whole text is one plain span.
            if (string.IsNullOrWhiteSpace(highlightedText))
            {
                formattedString.Spans.Add(new Span() { Text = text });
                return formattedString;
            }

            var positions = text.AllIndexesOf(highlightedText, StringComparison.InvariantCultureIgnoreCase);
            if (positions.Count == 0 || string.IsNullOrWhiteSpace(highlightedText))
            {
                formattedString.Spans.Add(new Span() { Text = text });
                return formattedString;
            }

            // p is the next unemitted character and i the next match; each pass emits the gap
            // before match i, the match in bold, and after the last match the remaining tail.
            // Example: "Cow 12 cow" with term "cow" matches at 0 and 7, giving bold "Cow", plain "
            // 12 ", bold "cow" and an empty tail.
            var p = 0;
            var i = 0;
            while (p < text.Length)
            {
                var pos = positions[i++];
                if (p < pos)
                {
                    formattedString.Spans.Add(new Span() { Text = text.Substring(p, pos - p) });
                    p += pos - p;
                }

                // The bold span copies the original text, so its casing is kept even though
                // matching ignored case.
                var parameterSpan = new Span() { Text = text.Substring(p, highlightedText.Length), FontAttributes = FontAttributes.Bold };
                if (label != null)
                    parameterSpan.FontSize = label.FontSize;
                formattedString.Spans.Add(parameterSpan);
                p += highlightedText.Length;
                if (i == positions.Count)
                {
                    formattedString.Spans.Add(new Span() { Text = text.Substring(p, text.Length - p) });
                    p += text.Length - p;
                }
            }
            return formattedString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();

        public int GetAffinityForObjects(Type fromType, Type toType)
        {
            if (typeof(string) == fromType && typeof(FormattableString)==toType)
                return 100;
            return 0;
        }

        public bool TryConvert(object from, Type toType, object conversionHint, out object result)
        {
            try
            {
                result = Convert(from, toType, conversionHint, CultureInfo.CurrentCulture);
                return true;
            }
            catch
            {
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Supplies the search term; HighlightSelector is invoked once per Convert call.
        /// </summary>
        public interface IProvidesHighlightSelector
        {
            Func<string> HighlightSelector { get; }
        }
    }
}
