/*
 * Turns a small HTML-like markup string into a Xamarin.Forms FormattedString, through both the
 * Xamarin value converter and the ReactiveUI binding converter interfaces. TextToSpan parses the
 * text as XML only when it contains a closing tag marker, and WalkElement then walks the nodes
 * recursively, carrying italic, bold, underline and button flags down so nested tags combine. Each
 * text node becomes one Span; div, p, h1 to h5 and br add newline spans and img adds a glyph span.
 * A Button passed as converter parameter supplies the command that tapping text inside button tags
 * executes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using BradaRio.Fonts;
using BradaRio.Translations;
using BradaRio.Utilities;
using ReactiveUI;
using Splat;
using Xamarin.Forms;

namespace BradaRio.Helpers
{
    public class HtmlishStringToFormattedTextConverter : IValueConverter, IBindingTypeConverter, IEnableLogger
    {
        /// <summary>
        /// Set by Convert from a Button parameter and kept across later calls; WalkElement attaches
        /// it to every text span found inside a button element.
        /// </summary>
        private Command _buttonCommand;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is Button parameterButton)
                _buttonCommand = (Command)parameterButton.Command;
            var size = NamedSize.Default;
            if (parameter is NamedSize)
                size = (NamedSize)parameter;
            return TextToSpan((string)value, size);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// ReactiveUI picks the converter with the highest affinity; 100 claims string to
        /// FormattableString bindings and 0 declines all others.
        /// </summary>
        public int GetAffinityForObjects(Type fromType, Type toType)
        {
            if (typeof(string) == fromType && typeof(FormattableString) == toType)
                return 100;
            return 0;
        }

        /// <summary>
        /// Any exception from Convert, such as a non-string value failing the cast, becomes a false
        /// result with a null output.
        /// </summary>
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

        private FormattedString TextToSpan(string text, NamedSize fontSize)
        {
            // Null, empty or whitespace text yields null rather than an empty FormattedString.
            if (string.IsNullOrWhiteSpace(text))
                return null;

            try
            {
                // Text without a closing or self-closing tag marker skips parsing and falls
                // through to a single plain span.
                if (text.Contains("</") || text.Contains("/>"))
                {
                    // Wrapping in a root element lets text with several top-level nodes or leading
                    // plain text parse as one document. Example: "<b>Hi</b> there" becomes a bold
                    // "Hi" span followed by a plain " there" span.
                    var doc = XDocument.Parse($"<root>{text}</root>");
                    var spans = new List<Span>();
                    WalkElement(spans, doc.Root.FirstNode, fontSize, false, false, false, false);
                    var formattedString = new FormattedString();
                    foreach (var span in spans)
                        formattedString.Spans.Add(span);
                    return formattedString;
                }
            }
            catch
            {
                // Markup that fails to parse is replaced by one italic placeholder span instead of
                // letting the exception leave the converter.
                return new FormattedString()
                {
                    Spans =
                    {
                        new Span()
                        {
                            // Every span in this converter takes the named size from
                            // Device.GetNamedSize for a Label, scaled by 1.01.
                            FontSize = Device.GetNamedSize(fontSize, typeof(Label)) * 1.01,
                            FontAttributes = FontAttributes.Italic,
                            Text = "invalid text",
                        },
                    },
                };
            }

            return new FormattedString()
            {
                Spans =
                {
                    new Span()
                    {
                        FontSize = Device.GetNamedSize(fontSize, typeof(Label)) * 1.01,
                        Text = text,
                    },
                },
            };
        }

        /// <summary>
        /// Walks firstNode and all its following siblings, appending spans in document order; the
        /// flags carry the formatting of enclosing tags into the recursion. Node types other than
        /// elements and text, such as comments, add nothing.
        /// </summary>
        private void WalkElement(IList<Span> spans, XNode firstNode, NamedSize fontSize, bool isItalic, bool isBold, bool isUnderlined, bool isButton)
        {
            for (var currentNode = firstNode; currentNode != null; currentNode = currentNode.NextNode)
            {
                switch (currentNode.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            var currentElement = (XElement)currentNode;
                            // Names are lower-cased, so <B> and <b> behave alike; an element with
                            // any other name adds nothing, its content included.
                            var currentNodeName = currentElement.Name.ToString().ToLower();

                            if (currentNodeName == "div" || currentNodeName == "p")
                            {
                                WalkElement(spans, currentElement.FirstNode, fontSize, isItalic, isBold, isUnderlined, isButton);
                                // Give new paragraph if not the last one anymore
                                if (currentNode != firstNode.Parent.LastNode)
                                    spans.Add(new Span()
                                    {
                                        FontSize = Device.GetNamedSize(fontSize, typeof(Label)) * 1.01,
                                        Text = currentNodeName == "p" ? $"{Environment.NewLine}{Environment.NewLine}" :
                                        Environment.NewLine
                                    });
                            }
                        // If it an italic section
                        if (currentNodeName == "i")
                            WalkElement(spans, currentElement.FirstNode, fontSize, true, isBold, isUnderlined, isButton);
                        // If it is an underlined section
                        if (currentNodeName == "u")
                            WalkElement(spans, currentElement.FirstNode, fontSize, isItalic, isBold, true, isButton);
                        // If it is an bold section
                        if (currentNodeName == "b")
                            WalkElement(spans, currentElement.FirstNode, fontSize, isItalic, true, isUnderlined, isButton);
                        // If it is an h1 - h5 section -> give the bold (possible) and add newlines
                        if (currentNodeName == "h1" || currentNodeName == "h2" || currentNodeName == "h3" || currentNodeName == "h4" || currentNodeName == "h5")
                        {
                            // Header content is rendered bold at the header size, then two
                            // newlines follow at the surrounding size.
                            var sizeNext = GetFontsizeHeader(currentNodeName, fontSize);
                            WalkElement(spans, currentElement.FirstNode, sizeNext, isItalic, true, isUnderlined, isButton);
                            AddNewLine(spans, fontSize);
                            AddNewLine(spans, fontSize);

                        }
                        // New line if it is a break
                        if (currentNodeName == "br")
                            AddNewLine(spans, fontSize);

                        // Only text nodes inside a button become tappable; the button element
                        // itself adds no span.
                        if (currentNodeName == "button")
                            WalkElement(spans, currentElement.FirstNode, fontSize, isItalic, isBold, isUnderlined, true);

                        if (currentNodeName == "img")
                        {
                            // An img without a src attribute is skipped; the src value goes to
                            // CustomFonts.Font and is shown in the CustomFonts font family.
                            var attrSrc = currentElement.Attributes("src").FirstOrDefault();
                            if (attrSrc is not null)
                            {
                                var fontKey = attrSrc.Value;
                                spans.Add(new Span()
                                {
                                    FontFamily = "CustomFonts",
                                    FontSize = Device.GetNamedSize(fontSize, typeof(Label)) * 1.01,
                                    Text = CustomFonts.Font(fontKey),
                                });
                            }
                        }
                        break;
                        }
                    case XmlNodeType.Text:
                        {
                            var currentText = (XText)currentNode;
                            var span = new Span()
                            {
                                FontSize = Device.GetNamedSize(fontSize, typeof(Label)) * 1.01,
                                Text = currentText.Value,
                                FontAttributes = (isBold ? FontAttributes.Bold : FontAttributes.None)
                                                 | (isItalic ? FontAttributes.Italic : FontAttributes.None),
                                TextDecorations = isUnderlined ? TextDecorations.Underline : TextDecorations.None,
                            };

                            spans.Add(span);
                            if (isButton)
                            {

                                // The recognizer takes whatever _buttonCommand holds at this
                                // moment, which depends on the parameter of the most recent
                                // Convert call.
                                span.GestureRecognizers.Add(new TapGestureRecognizer()
                                {
                                    Command = _buttonCommand,
                                });
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Used for br and after headers; it takes the size passed in, which for headers is the
        /// outer size rather than the header size.
        /// </summary>
        private static void AddNewLine(IList<Span> spans, NamedSize fontSize)
        {    // Give a newline
            spans.Add(new Span()
            {
                FontSize = Device.GetNamedSize(fontSize, typeof(Label)) * 1.01,
                Text = Environment.NewLine
            });
        }

        /// <summary>
        /// Maps h1 through h5 onto named sizes from Title down to Small; any other name keeps the
        /// incoming size.
        /// </summary>
        private NamedSize GetFontsizeHeader(string name, NamedSize fontSize)
        {
            switch (name)
            {
                case "h1":
                    return NamedSize.Title;
                case "h2":
                    return NamedSize.Large;
                case "h3":
                    return NamedSize.Medium;
                case "h4":
                    return NamedSize.Subtitle;
                case "h5":
                    return NamedSize.Small;
                default:
                    return fontSize;
            }
        }
    }
}
